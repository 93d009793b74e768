// Stand-in for UTNotifications' push Manager: on Initialize it raises a fresh registration id (no push service is reached).
using System;

namespace UTNotifications
{
	public class Manager
	{
		public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);

		public static readonly Manager Instance = new Manager();

		public event OnSendRegistrationIdHandler OnSendRegistrationId;
		private bool _allowed;

		public bool Initialize(bool enableNotificationsByDefault)
		{
			_allowed = enableNotificationsByDefault;
			if (OnSendRegistrationId != null) OnSendRegistrationId("FCM", "push-" + Guid.NewGuid().ToString("N"));
			return true;
		}

		public void SetBadge(int value) { }

		public bool NotificationsAllowed() { return _allowed; }
	}
}
