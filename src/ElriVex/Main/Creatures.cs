/*
 * Creates creature instances inside wrapper objects. The model comes from a cached bundle prefab,
 * from the scene's default list, or else from a placeholder holder while the bundle downloads.
 * Downloaded prefabs are cached in _models by asset name, and every wrapper waiting on that bundle
 * has its model swapped when the load finishes. Icon and silhouette textures are cached by name
 * with a default fallback. Avatar instances each get their own copy of the skinned mesh material.
 * Init must run first so the creature-to-bundle mapping is filled.
 */
using System;
using System.Collections.Generic;
using ElriVex;
using ElriVex.Component;
using ElriVex.Controller.Avatar;
using ElriVex.Main;
using Util;
using Gen;
using UnityEngine;

namespace ElriVex.Main
{
    public class Creatures : BaseLoadingResources<CreatureWrapper>
    {
        /// <summary>
        /// White with zero alpha.
        /// </summary>
        public static readonly Color Transparent = new Color(1, 1, 1, 0);
        public static readonly Color SilhouettesColor = GameObjectEx.IntToColor(0x39a1cb);
        
        /// <summary>
        /// Keyed by creature type name. For a type with no bundle mapping, the value is the
        /// _creatureHolder placeholder.
        /// </summary>
        private readonly Dictionary<string, GameObject> _models = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, Texture2D> _icons = new Dictionary<string, Texture2D>();
        private readonly Dictionary<string, Texture2D> _silhouettes = new Dictionary<string, Texture2D>();

        private bool _bundleLoaded;
        private readonly GameObjectAsset _creatureHolder = new GameObjectAsset("monsters/CreatureHolder");

        public GameObject mageMale = new GameObjectAsset("Avatar/mageMale");
        public GameObject mageFemale = new GameObjectAsset("Avatar/mageFemale");
        public GameObject assasinMale = new GameObjectAsset("Avatar/assasinMale");
        public GameObject assasinFemale = new GameObjectAsset("Avatar/assasinFemale");
        public GameObject assasinBlue = new GameObjectAsset("Avatar/assasinBlue");
        public GameObject assasinRed = new GameObjectAsset("Avatar/assasinRed");
        public GameObject slug = new GameObjectAsset("Avatar/Slug");

        /// <summary>
        /// Picks the model in this order: loaded prefab, scene default, placeholder plus download.
        /// The init callback receives false only in the placeholder case.
        /// </summary>
        public CreatureWrapper InstantiateCreature(CreatureType type, GameObject parent, System.Action<GameObject, bool> init = null)
        {
            var wrapperGameObject = new GameObject(type + "_wrapper");
            wrapperGameObject.SetParent(parent);
            wrapperGameObject.AddComponent<EmptyParentChecker>();
            CreatureWrapper creatureWrapper;
            GameObject prefab;
            
            // IsModelLoaded excludes placeholder entries, so a type mapped to _creatureHolder does
            // not count as loaded.
            if (IsModelLoaded(type) && _models.TryGetValue(type.ToString(), out prefab))
            {
                creatureWrapper = new CreatureWrapper(type, wrapperGameObject, UnityEngine.Object.Instantiate(prefab), true, init);
            }
            else if (GameContext.i.creaturesInit.Contains(type))
            {
                var defaultCreature = GameContext.i.creaturesInit.GetCreature(type);
                // Caching the default means later IsModelLoaded calls find it in _models.
                _models[type.ToString()] = defaultCreature;
                creatureWrapper = new CreatureWrapper(type, wrapperGameObject, UnityEngine.Object.Instantiate(defaultCreature), true, init);
            }
            else
            {
                creatureWrapper = new CreatureWrapper(type, wrapperGameObject,  UnityEngine.Object.Instantiate((GameObject) _creatureHolder), false, init);
                DownloadAndAddListener(creatureWrapper);
            }
            return creatureWrapper;
        }

        /// <summary>
        /// Either joins an existing download for the creature's bundle or starts a new one. A type
        /// with no mapping is recorded as missing and given the placeholder prefab.
        /// </summary>
        private void DownloadAndAddListener(CreatureWrapper wrapper)
        {
            string bundle;
            if (_creatureToBundleMapping.TryGetValue(wrapper.type.ToString(), out bundle))
            {
                // One coroutine per bundle. Later wrappers for the same bundle are only appended
                // to the list.
                if (!_loadingBundles.ContainsKey(bundle))
                {
                    Log.Debug("Loading creature model: {0} -> {1}", wrapper.type, bundle);
                    _loadingBundles.Add(bundle, new LoadingBundleData());
                    SmartCoroutine.StartGlobal(LoadBundleCouroutine(bundle, (assetBundle, loadingBundleData) =>
                    {
                        // Prefabs are cached under their asset names. The lookup below needs each
                        // waiting type's name to match an asset name, otherwise it throws.
                        foreach (var go in assetBundle.LoadAllAssets<GameObject>())
                        {
                            _models[go.name] = go;
                        }
                        // Passing false frees the bundle but keeps the loaded prefabs usable.
                        assetBundle.Unload(false);
                        
                        foreach (var waitingWrapper in loadingBundleData.wrappers)
                        {
                            waitingWrapper.ChangeModel(UnityEngine.Object.Instantiate(_models[waitingWrapper.type.ToString()]), true);
                        }
                    }));
                }
                // The list is read only inside onLoad, which runs after the download has been
                // awaited.
                _loadingBundles[bundle].wrappers.Add(wrapper);
            }
            else // No such model in database, put default
            {
                Log.Error("Missing model: " + wrapper.type);
                // From now on IsModelMissing is true for this type, and IsModelLoaded returns
                // false.
                _models[wrapper.type.ToString()] = _creatureHolder;
                MissingModels.Add(wrapper.type.ToString());
            }
        }

        public Texture2D GetIconByName(CreatureType name)
        {
            return GetIconByName(name.ToString());
        }
        
        /// <summary>
        /// Cached per name. A missing icon falls back to "_default", and that fallback is cached
        /// under the requested name, so the error is logged once per name.
        /// </summary>
        public Texture2D GetIconByName(string name)
        {
            Texture2D icon;
            if (_icons.TryGetValue(name, out icon))
            {
                return icon;
            }
            
            icon = new Texture2DAsset("monsters/icons/" + name);
            if (icon == null)
            {
                Debug.LogError("Creature icon is not found. Name: " + name);
                icon = new Texture2DAsset("monsters/icons/_default");
            }
            
            _icons[name] = icon;
            return icon;
        }
        
        public Texture2D GetSilhouetteByName(CreatureType name)
        {
            return GetSilhouetteByName(name.ToString());
        }
        
        public Texture2D GetSilhouetteByName(string name)
        {
            Texture2D silhouette;
            if (_silhouettes.TryGetValue(name, out silhouette))
            {
                return silhouette;
            }
            
            silhouette = new Texture2DAsset("monsters/silhouettes/" + name);
            if (silhouette == null)
            {
                Debug.LogError("Creature silhouette is not found. Name: " + name);
                // The fallback comes from the icons folder and is cached under the requested name.
                silhouette = new Texture2DAsset("monsters/icons/_default");
            }
            
            _silhouettes[name] = silhouette;
            return silhouette;
        }

        /// <summary>
        /// A missing type returns false. A type cached in _models returns true unless its entry is
        /// the placeholder. Otherwise the result depends on whether the scene defaults list
        /// contains the type.
        /// </summary>
        public bool IsModelLoaded(CreatureType type)
        {       
            if (IsModelMissing(type))
            {
                return false;
            }
            
            var name = type.ToString();
            GameObject prefab;
            if (_models.TryGetValue(name, out prefab))
            {
                return prefab != (GameObject) _creatureHolder;
            }
            
            return GameContext.i.creaturesInit.Contains(type);
        }

        public bool IsModelMissing(CreatureType type)
        {
            return MissingModels.Contains(type.ToString());
        }
        
        /// <summary>
        /// Static, so it is shared by all Creatures instances for the life of the process.
        /// </summary>
        static readonly HashSet<string> MissingModels = new HashSet<string>();
        
        public override void Init()
        {
            base.Init();
        }
        
        /// <summary>
        /// Only the four mage and assassin appearances map to a template. Any other value returns
        /// null.
        /// </summary>
        public GameObject InstantiateAvatarByType(AvatarAppearType type, Transform parent = null)
        {
            GameObject template;
            switch (type)
            {
                case AvatarAppearType.MageMale:
                    template = mageMale;
                    break;
                case AvatarAppearType.MageFemale:
                    template = mageFemale;
                    break;
                case AvatarAppearType.AssasinMale:
                    template = assasinMale;
                    break;
                case AvatarAppearType.AssasinFemale:
                    template = assasinFemale;
                    break;
                default:
                    return null;
            }

            return InstantiateAvatar(template, parent);
        }

        /// <summary>
        /// Only -100 and -101 select a template. Any other value returns null.
        /// </summary>
        public GameObject InstantiateAvatarByAlliance(int defenderUserAppearance, Transform parent = null)
        {
            GameObject template;
            switch (defenderUserAppearance)
            {
                case -100:
                    template = assasinBlue;
                    break;
                case -101:
                    template = assasinRed;
                    break;
                default:
                    return null;
            }

            return InstantiateAvatar(template, parent);
        }

        /// <summary>
        /// Precondition: the template has a SkinnedMeshRenderer. Every renderer that shares that
        /// first material gets one new Material copy, so changes on this instance leave the prefab
        /// and other avatars alone. Renderers using other materials keep them shared.
        /// </summary>
        private GameObject InstantiateAvatar(GameObject template, Transform parent = null)
        {
            var instance = parent == null ? UnityEngine.Object.Instantiate(template) : UnityEngine.Object.Instantiate(template, parent);
            
            var prefMat = instance.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial;
            var instanceMat = new Material(prefMat);

            foreach (var renderer in instance.GetComponentsInChildren<Renderer>())
            {
                if (renderer.sharedMaterial == prefMat)
                {
                    renderer.sharedMaterial = instanceMat;
                }
            }

            return instance;
        }
    }
}
