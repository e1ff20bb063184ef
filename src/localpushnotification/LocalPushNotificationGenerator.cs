/*
 * Base for components that add their own notifications. When Zenject injects the notification API,
 * the generator keeps it and subscribes, so SendNotifications calls GenerateNotifications.
 */
using UnityEngine;
using Zenject;

namespace zaltanix.localpushnotification
{
	public abstract class LocalPushNotificationGenerator : MonoBehaviour
	{
		protected LocalPushNotificationApi LocalPushSystem { get; private set; }

		[Inject]
		public void InjectDependencies(LocalPushNotificationApi localPushSystem)
		{
			this.LocalPushSystem = localPushSystem;
			localPushSystem.SubscribeNotificationGenerator(this);
		}

		public abstract PendingNotification[] GenerateNotifications();
	}
}
