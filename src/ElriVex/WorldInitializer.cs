/*
 * Prepares the world scene on start. It handles the stored user info, turns on the main-menu
 * button, avatar panel and radar, and sets up push notifications on iOS and Android. Then it
 * starts the cache load.
 */
namespace ElriVex
{
  using Command;
  using Main;
  using UnityEngine;

	public class WorldInitializer : MonoBehaviour
	{

		public void Start()
		{
			UserProfile.userInfo.Handle();
			WorldContext.i.mainMenuButton.SetActive(true);
			WorldContext.i.AvaSmallPanel.gameObject.SetActive(true);
			WorldContext.i.Radar.gameObject.SetActive(true);

            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                InitPushNotifications();
            }

            Cache.InitLoad();

        }

        private static void InitPushNotifications()
        {
            UTNotifications.Manager manager = UTNotifications.Manager.Instance;
            // Attached before Initialize, so the handler is in place for any registration id
            // reported from then on. Each id is sent to the player service with the device id and
            // provider name.
            manager.OnSendRegistrationId += (providerName, registrationId) => {
                Debug.Log("UTNotifications.OnSendRegistrationId providerName = " + providerName +
                         ", registrationId = " + registrationId);

                Debug.Log("UTNotifications.OnSendRegistrationId: DeviceId = " + Util.Identifiers.deviceId +
                         ", providerName = " + providerName +
                         ", registrationId = " + registrationId);

                Service.Services.player.UpdatePushRegistrationId(Util.Identifiers.deviceId, providerName, registrationId);
            };

            bool success = manager.Initialize(enableNotificationsByDefault: true);
            Debug.Log("UTNotifications Initialize: " + success);
            // Resets the app icon badge count to zero.
            manager.SetBadge(0);
            // Records whether the user currently allows notifications.
            new Util.ClientTracking.InitPushNotifications(manager.NotificationsAllowed()).Fire();
        }
    }
}
