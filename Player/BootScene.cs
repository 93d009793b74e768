/*
 * Builds the boot scene's objects in code and wires them together before any of them runs. Each
 * root is created inactive and given its components. GameContext, the location manager, the loot
 * controller and the energy saver get references to the children, resources and creature models
 * made here. Only after everything exists does the closing loop pass each root through
 * Host.FillPlaceholders and switch it on, in a fixed order. Build has to run once, before the
 * engine loop starts.
 */
using System;
using System.Linq;
using ElriVex;
using ElriVex.Auth;
using ElriVex.Controller;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The objects of the game's boot scene, made as the engine would load them: built inactive, inspector
    /// fields set, empty ones given blank placeholders, then activated in scene order.
    /// </summary>
    public static class BootScene
    {
        public static void Build(string portalHost)
        {
            // This is set before any object is activated, so a component that reads it while
            // waking already sees the given host.
            Options.portalHosts = portalHost;
            // Roots come from Root and so start inactive; no component added below wakes until the
            // closing loop activates its root.
            var runner = Root("SmartCoroutine");
            runner.AddComponent<Util.SmartCoroutineRunner>();

            var context = Root("GameContext");
            var gc = context.AddComponent<GameContext>();
            // Children stay active themselves but do nothing while their root is inactive; they
            // wake together with it.
            gc.globalCanvas = Child(context, "GlobalCanvas");
            gc.globalPanelsContainer = Child(gc.globalCanvas, "GlobalPanels");
            gc.transitionFader = Child(gc.globalCanvas, "TransitionFader");
            gc.transitionFader.AddComponent<SceneFade>();
            // The fader is switched off on its own, so it stays hidden after the GameContext root
            // is activated.
            gc.transitionFader.SetActive(false);
            gc.LoadingIndicator = Resources.Load<GameObject>("UI/LoadingIndicator");
            gc.creaturePositionJson = Resources.Load<TextAsset>("CreaturePositions");
            gc.buddyPositionJson = Resources.Load<TextAsset>("BuddyPositions");
            // The Creatures holder is also switched off on its own, so the default models built
            // under it never show in the scene.
            gc.creaturesInit = Child(context, "Creatures").AddComponent<CreaturesInitializer>();
            gc.creaturesInit.gameObject.SetActive(false);
            // There is one default model per CreatureType name, each named after that name and
            // parented under the Creatures holder.
            gc.creaturesInit.defaults = Enum.GetNames(typeof(CreatureType)).Select(n => Model(gc.creaturesInit.gameObject, n)).ToList();
            var location = Root("LocationManager");
            gc.locationManager = location.AddComponent<GoShared.LocationManager>();
            // The fine location service sits on the same object as the manager that is given it.
            gc.locationManager.fineLocationService = location.AddComponent<LocationServiceBehaviour>();
            gc.locationManager.banner = Child(location, "GpsBanner");
            gc.locationManager.bannerText = Child(gc.locationManager.banner, "Text").AddComponent<UnityEngine.UI.Text>();
            gc.locationManager.bannerButton = Child(gc.locationManager.banner, "Settings");
            // A click on the banner's Settings child calls OpenAndroidSettings on the location
            // manager.
            gc.locationManager.bannerButton.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(gc.locationManager.OpenAndroidSettings);
            gc.lootController = Root("LootController").AddComponent<LootController>();
            gc.lootController.lootItemTmpl = Resources.Load<GameObject>("UI/items/LootItem");

            // These three roots are not kept in locals. They are still inactive when the closing
            // loop takes its list, so they are activated from the Engine.Roots() part of it.
            Root("GlobalInitializer").AddComponent<GlobalInitializer>();
            var saver = Root("EnergySaver").AddComponent<EnergySaver>();
            saver.lockScreen = Child(saver.gameObject, "LockScreen");
            // The lock screen starts hidden, and its Image is added while it is inactive.
            saver.lockScreen.SetActive(false);
            saver.Image = saver.lockScreen.AddComponent<UnityEngine.UI.Image>();
            Root("GoogleAuthController").AddComponent<GoogleAuthController>();

            // Runner, context, location and the loot controller come first, in this order,
            // followed by every root that Engine.Roots() reports inactive. ToArray takes the whole
            // list before the first activation, so objects activated or created during the loop do
            // not change which roots are visited.
            foreach (var root in new[] { runner, context, location, gc.lootController.gameObject }.Concat(Engine.Roots().Where(r => !r.activeSelf)).ToArray())
            {
                // Placeholders are filled before SetActive, so a component already finds its empty
                // fields set when it wakes.
                Host.FillPlaceholders(root);
                root.SetActive(true);
            }
        }

        private static GameObject Root(string name)
        {
            // In Unity a new GameObject starts active. Switching it off at once keeps components
            // added later from waking before Build is done wiring them.
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            // Passing false for worldPositionStays keeps the child's local position at zero, so it
            // sits at its parent's origin.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A built-in creature model: a blank object named after its type, with the parts the game's models have
        /// (animator, collider tagged Creature, sight point).</summary>
        private static GameObject Model(GameObject parent, string type)
        {
            var go = Child(parent, type);
            // The model object itself carries the "Creature" tag.
            go.tag = "Creature";
            go.AddComponent<Animator>();
            // Moving the collider's center one unit up lifts the capsule off the model's origin.
            go.AddComponent<CapsuleCollider>().center = Vector3.up;
            // The sight child sits 0.8 units above the model's origin, in the model's local space.
            Child(go, "sight").AddComponent<ElriVex.Component.SightPlaceholder>().transform.localPosition = Vector3.up * 0.8f;
            return go;
        }
    }
}
