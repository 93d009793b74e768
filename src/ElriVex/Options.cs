using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Service;
using UnityEngine;

namespace ElriVex
{
    /// <summary>
    /// Build settings, read from the text resource "settings" (lines of key=value): the portal
    /// hosts, whether this is a test environment, and the client revision.
    /// </summary>
    public static class Options
    {
        /// <summary>
        /// Comma-separated candidate hosts. A host program may set it before Init; otherwise
        /// Init takes it from the settings.
        /// </summary>
        public static string portalHosts;
        /// <summary>
        /// The host in use; null until MakePortalHostInitialized has chosen one.
        /// </summary>
        public static string portalHost;
        public static bool IsTestEnv;

        private static Dictionary<string, string> _settings;

        public static void Init()
        {
            _settings = null;
            if (portalHosts == null) portalHosts = Setting("portalHosts");
            IsTestEnv = Setting("testEnv") == "true";
            portalHost = null;
        }

        /// <summary>
        /// Usable before Init.
        /// </summary>
        public static string GetClientRevision()
        {
            return Setting("clientRevision");
        }

        /// <summary>
        /// Chooses the first host that answers its /revision request, or the first host when
        /// none does (calls then fail as a lost connection does).
        /// </summary>
        public static IEnumerator MakePortalHostInitialized()
        {
            if (portalHost != null) yield break;
            var hosts = portalHosts.Split(',').Select(h => h.Trim()).Where(h => h.Length > 0).ToArray();
            if (hosts.Length > 1)
            {
                foreach (var host in hosts)
                {
                    var request = new PostRequest(host + "/revision");
                    yield return new HttpClient().Execute(request);
                    if (!request.GetResponse().IsNetworkError())
                    {
                        portalHost = host;
                        yield break;
                    }
                }
            }
            portalHost = hosts[0];
        }

        private static string Setting(string key)
        {
            if (_settings == null)
            {
                var asset = Resources.Load<TextAsset>("settings");
                _settings = (asset == null ? "" : asset.text).Split('\n')
                    .Select(line => line.Trim())
                    .Where(line => line.Length > 0 && !line.StartsWith("#") && line.Contains("="))
                    .ToDictionary(line => line.Substring(0, line.IndexOf('=')).Trim(), line => line.Substring(line.IndexOf('=') + 1).Trim());
            }
            string value;
            return _settings.TryGetValue(key, out value) ? value : null;
        }
    }
}
