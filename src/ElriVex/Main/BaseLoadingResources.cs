/*
 * Reads a per-platform JSON text resource that maps creature names to bundle names, then downloads
 * asset bundles from the portal host through Unity's cache, retrying on failure. A subclass adds
 * an entry to _loadingBundles before it starts LoadBundleCouroutine, and adds waiting wrappers to
 * that entry. The coroutine passes the loaded bundle and the entry to a callback, then removes the
 * entry whether the load worked or not. Init has to run before any lookup in
 * _creatureToBundleMapping.
 */
using System.Collections;
using System.Collections.Generic;
using ElriVex.Controller;
using Util;
using MiniJSON;
using UnityEngine;

namespace ElriVex.Main
{
    public abstract class BaseLoadingResources<T> where T : BaseLoadResourceWrapper
    {
        public class LoadingBundleData
        {
            /// <summary>
            /// Incremented before each download attempt and checked against MaxDownloadTries.
            /// </summary>
            public int triesCount;
            /// <summary>
            /// Wrappers waiting on this bundle, handed to the onLoad callback.
            /// </summary>
            public readonly List<T> wrappers = new List<T>();
        }
        
        protected static readonly RuntimePlatform platform = Application.platform;
        /// <summary>
        /// Total attempts, not retries: after the fifth failure the loop stops, having waited four
        /// times.
        /// </summary>
        private const int MaxDownloadTries = 5;
        /// <summary>
        /// Seconds, because it is passed to WaitForSeconds.
        /// </summary>
        private const int DownloadRetryTimeout = 5;

        /// <summary>
        /// Keyed by bundle name. An entry exists only while that bundle's coroutine is running.
        /// </summary>
        protected readonly Dictionary<string, LoadingBundleData> _loadingBundles = new Dictionary<string, LoadingBundleData>();
        protected readonly Dictionary<string, string> _creatureToBundleMapping = new Dictionary<string, string>();

        protected BaseLoadingResources()
        {
        }

        public virtual void Init()
        {
            var platformBundlesData = Resources.Load<TextAsset>(platform.ToString());
            if (platformBundlesData != null)
            {
                // The resource has to be a top-level JSON object. Values are stored through
                // ToString. A second Init call would throw on Add, because the keys are already
                // present.
                var monsterBundles = (Dictionary<string, object>) Json.Deserialize(platformBundlesData.text);
                foreach (var entry in monsterBundles)
                {
                    _creatureToBundleMapping.Add(entry.Key, entry.Value.ToString());
                }
            }
            else
            {
                Debug.LogError("There is no asset bundle mapping file for platform \"" + platform + "\"");
            }
        }

        /// <summary>
        /// Precondition: _loadingBundles must already hold an entry for bundle, or the lookup below
        /// throws. onLoad is called only on success.
        /// </summary>
        protected IEnumerator LoadBundleCouroutine(string bundle, System.Action<AssetBundle, LoadingBundleData> onLoad)
        {
            var path = Options.portalHost + "/AssetBundles/" + platform + "/" + bundle;
            // Waits until Unity's asset bundle cache can be used.
            while (!Caching.ready)
                yield return null;
            var bundleData = _loadingBundles[bundle];
            while (true)
            {
                ++bundleData.triesCount;
                // The last 32 characters of the bundle name are parsed as the cache version hash,
                // so a name shorter than 32 characters throws here.
                var hash = Hash128.Parse(bundle.Substring(bundle.Length - 32));
                using (var www = WWW.LoadFromCacheOrDownload(path, hash))
                {
                    yield return www;
                    var assetbundle = www.assetBundle;
                    if (assetbundle != null)
                    {
                        onLoad(assetbundle, bundleData);
                        break;
                    }

                    var error = www.error;
                    // A 404 means the bundle does not exist on the server, so it is not retried.
                    if (error != null && error.StartsWith("404"))
                    {
                        Debug.LogError("Not a valid bundle: " + bundle + ". Path: " + path + ", PortalHost: " + Options.portalHost + ", ClientRevision: " + Options.GetClientRevision() + ". Error: " + error);
                        break;
                    }

                    // With no response headers, nothing came back from the server. That case is
                    // logged at normal level, not as an error.
                    if (www.responseHeaders == null)
                    {
                        Debug.Log("A network error occured while downloading a bundle: " + bundle + ". Path: " + path + ". Error: " + error);
                    }
                    else
                    {
                        Debug.LogError("A www error occured while downloading a bundle: " + bundle + ". Path: " + path + ", PortalHost: " + Options.portalHost + ", ClientRevision: " + Options.GetClientRevision() + ". Error: " + error);
                    }
                    // triesCount is already incremented for this attempt, so five failures end the
                    // loop.
                    if (bundleData.triesCount >= MaxDownloadTries)
                    {
                        break;
                    }
                    Debug.Log("Retrying...");
                    yield return new WaitForSeconds(DownloadRetryTimeout);
                }
            }
            // Runs after success, after a 404, or once the tries run out. On failure the waiting
            // wrappers keep whatever model they already have.
            _loadingBundles.Remove(bundle);
        }
    }
}
