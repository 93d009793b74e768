/*
 * Fills a developer info panel with the portal host, the client revision and the server revision,
 * which is fetched once over HTTP. UpdateInfo sets the local fields on every call and starts a
 * one-time coroutine that posts to the portal's /revision endpoint and then shows or hides the
 * server row by the response code.
 */
using System.Collections;
using Service;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.UI
{
    public class DevInfoPanel : MonoBehaviour
    {
        public GameObject SvnServerRow;
        public Text SvnServer;
        public Text SvnClient;
        public Text PortalHost;

        private bool serverRevisionInitialized;

        public void UpdateInfo()
        {
            // When no portal host is chosen yet, shows "~~" followed by the configured host list.
            PortalHost.text = Options.portalHost ?? "~~"+Options.portalHosts;
            SvnClient.text = Options.GetClientRevision() ?? string.Empty;

            // The flag is set before the active check, so the request is attempted at most once,
            // even when the object was inactive at the time.
            if (!serverRevisionInitialized)
            {
                serverRevisionInitialized = true;
                if(gameObject.activeSelf)
                    SmartCoroutine.Start(this, GetServerRevision());
            }
        }

        private IEnumerator GetServerRevision()
        {
            // Waits for the portal host to be set, because the request URL is built from it.
            yield return Options.MakePortalHostInitialized();

            var request = new PostRequest(Options.portalHost + "/revision");
            yield return HttpClient.GetInstance().Execute(request);

            var response = request.GetResponse();
            // Only status 200 shows the row, with the body decoded as UTF-8; any other code hides
            // it.
            if (response.GetResponseCode() == 200)
            {
                SvnServerRow.SetActive(true);
                SvnServer.text = System.Text.Encoding.UTF8.GetString(response.GetData());
            }
            else
            {
                SvnServerRow.SetActive(false);
            }
        }
    }
}
