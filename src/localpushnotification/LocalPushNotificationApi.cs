/*
 * Schedules Android local notifications through the Etcetera plugin when the app pauses or quits,
 * and cancels them when it resumes. Each send pass merges four sources: notifications stored with
 * CreateNotification, play reminders counted from now, wake-up reminders counted from the user's
 * first session and whatever subscribed generators return. It sorts them by date and schedules
 * only future ones. Stored notifications are kept in PlayerPrefs as JSON, and the plugin's ids of
 * scheduled ones as an int array, so a later launch can cancel them. The static notificationsSent
 * flag keeps sends and cancels alternating.
 */
using MiniJSON;
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;
using zaltanix.corebase;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.localpushnotification
{
	public class LocalPushNotificationApi : MonoBehaviour
	{
		/// <summary>
		/// daysWithoutPlaying counts from the moment notifications are sent, in days, or in minutes
		/// in debug builds.
		/// </summary>
		[Serializable]
		public class PlayNotification
		{
			public int daysWithoutPlaying;
			public string titleKey;
			public string tickerKey;
			public string trackingType;
		}

		/// <summary>
		/// Fires at the given hour, daysFromRegister days after the local day of the user's first
		/// session.
		/// </summary>
		[Serializable]
		public class WakeUpNotification
		{
			public int daysFromRegister;
			public int hour;
			public string titleKey;
			public string tickerKey;
			public string trackingType;
		}

		[Inject]
		private GameSettings gameSettings;

		[Inject]
		private UserModel userModel;

		public PlayNotification[] playNotifications;
		public WakeUpNotification[] wakeUpNotifications;

		private const string KEY_PENDING_NOTIFICATIONS = "PendingNotifications";
		private const string KEY_PLAY_NOTIFICATION_IDS = "PlayNotificationIds";

		/// <summary>
		/// Keeps Awake from running its setup twice, and makes pause events before Awake do
		/// nothing.
		/// </summary>
		private bool initialized = false;

		/// <summary>
		/// Keyed by dictionaryId; only notifications made with CreateNotification or loaded from
		/// PlayerPrefs live here.
		/// </summary>
		private Dictionary<int, PendingNotification> pendingNotifications = new Dictionary<int, PendingNotification>();

		/// <summary>
		/// Static, so it is shared by every instance of this component.
		/// </summary>
		private static bool notificationsSent = false;

		private float gameLaunchTime;

		/// <summary>
		/// Ids the plugin returned for scheduled notifications, kept so CancelNotifications can
		/// cancel them later.
		/// </summary>
		private List<int> playNotificationIds = new List<int>();
		private List<LocalPushNotificationGenerator> notificacionGenerators = new List<LocalPushNotificationGenerator>();

		private const float PUSH_NOTIFICATION_RECEPTION_TIMEOUT = 2;

		public void SubscribeNotificationGenerator(LocalPushNotificationGenerator _generator)
		{
			Debug.Log("#LocalPush# Registering notifications generator " + _generator);
			this.notificacionGenerators.Add(_generator);
		}

		public void UnsubscribeNotificationGenerator(LocalPushNotificationGenerator _generator)
		{
			Debug.Log("#LocalPush# Unregistering notifications generator " + _generator);
			this.notificacionGenerators.Remove(_generator);
		}

		/// <summary>
		/// Saved state must load before CancelNotifications, because cancelling uses the loaded ids
		/// and prunes the loaded pending entries.
		/// </summary>
		private void Awake()
		{
			if (this.initialized) return;
			this.initialized = true;

			this.gameLaunchTime = Time.time;

			this.InitializeListeners();
			this.CheckForNotifications();
			this.LoadNotifications();
			this.CancelNotifications();
		}

		private void OnDestroy()
		{
			EtceteraAndroidManager.notificationReceivedEvent -= this.OnNotificationReceived;
		}

		private void InitializeListeners()
		{
			EtceteraAndroidManager.notificationReceivedEvent += this.OnNotificationReceived;
		}

		private void CheckForNotifications()
		{
			EtceteraAndroid.checkForNotifications();
		}

		/// <summary>
		/// paused true schedules notifications and false cancels them; OnApplicationQuit reuses the
		/// true path so quitting also schedules.
		/// </summary>
		private void OnApplicationPause(bool paused)
		{
			if (!this.initialized) return;

			this.gameLaunchTime = Time.time;
			this.CheckForNotifications();
			this.RefreshNotifications(paused);
		}

		private void OnApplicationQuit()
		{
			this.OnApplicationPause(true);
		}

		/// <summary>
		/// The flag makes repeated events idempotent: two pauses in a row schedule once, and two
		/// resumes cancel once.
		/// </summary>
		private void RefreshNotifications(bool _send)
		{
			if (!_send)
			{
				if (notificationsSent)
				{
					notificationsSent = false;
					this.CancelNotifications();
				}
			}
			else
			{
				if (!notificationsSent)
				{
					notificationsSent = true;
					this.SendNotifications();
				}
			}
		}

		private void SendNotifications()
		{
			Debug.Log("#LocalPush# SendNotifications");

			//Check play notifications
			int notificationIdentifier = 1;

			List<PendingNotification> sendingPendingNotifications = new List<PendingNotification>(this.pendingNotifications.Values);

			foreach (PlayNotification playNotification in this.playNotifications)
			{
				sendingPendingNotifications.Add(this.CreatePendingPlayNotification(playNotification));
			}

			// Wake-up dates are computed from first_session, so they are skipped until it is set
			// above 0.
			if (userModel.first_session > 0)
			{
				foreach (WakeUpNotification wakeUpNotification in this.wakeUpNotifications)
				{
					PendingNotification pendingNotification = this.CreatePendingWakeUpNotification(wakeUpNotification);
					if (pendingNotification != null)
					{
						sendingPendingNotifications.Add(pendingNotification);
					}
				}
			}

			foreach (LocalPushNotificationGenerator generator in this.notificacionGenerators)
			{
				PendingNotification[] generatedNotifications = generator.GenerateNotifications();

				if (generatedNotifications != null)
				{
					foreach (PendingNotification generatedNotification in generatedNotifications)
					{
						sendingPendingNotifications.Add(generatedNotification);
					}
				}
			}

			// Sorted ascending by date so that earlier notifications get lower badge numbers.
			sendingPendingNotifications.Sort((PendingNotification p1, PendingNotification p2) => p1.date.CompareTo(p2.date));

			foreach (PendingNotification pendingNotification in sendingPendingNotifications)
			{
				// Past-dated entries are never scheduled; stored ones are also removed from the
				// dictionary, and the rest are dropped.
				if (pendingNotification.date <= DateTime.Now)
				{
					if (pendingNotification.isInDictionary)
					{
						Debug.Log("#LocalPush# Ignoring notification with title " + pendingNotification.title + ". Already sent.");
						this.pendingNotifications.Remove(pendingNotification.dictionaryId);
					}
				}
				else
				{
					int notificationId = this.SendNotification(pendingNotification.title, pendingNotification.subTitle, pendingNotification.tickerText, pendingNotification.trackingType, pendingNotification.date, notificationIdentifier);

					Debug.Log("#LocalPush# Sending notification with title " + pendingNotification.title + ". Assigned ID: " + notificationId);
					this.playNotificationIds.Add(notificationId);
					notificationIdentifier++;
				}
			}

			this.SaveNotifications();
		}

		/// <summary>
		/// The title is the app name when game settings exist, otherwise the localized title. The
		/// localized title always becomes the subtitle. With daysWithoutPlaying 3 it fires 3 days
		/// from now, or 3 minutes in a debug build. The PendingNotification constructor then moves
		/// night times, so 23:30 becomes 08:30 the next day.
		/// </summary>
		private PendingNotification CreatePendingPlayNotification(PlayNotification _playNotification)
		{
			string title;
			string language_key = Language.Get(_playNotification.titleKey, "NATIVE");
			string tickerText = Language.Get(_playNotification.tickerKey, "NATIVE");

			if (this.gameSettings == null)
			{
				title = language_key;
			}
			else
			{
				title = this.gameSettings.APP_NAME;
			}

			DateTime date = DateTime.Now;

			if (Debug.isDebugBuild)
			{
				date = date.AddMinutes(_playNotification.daysWithoutPlaying);
			}
			else
			{
				date = date.AddDays(_playNotification.daysWithoutPlaying);
			}

			Debug.Log("#LocalPush# Creating pending notification with title " + title);
			return new PendingNotification(title, language_key, tickerText, _playNotification.trackingType, date, -1, false);
		}

		/// <summary>
		/// first_session is read as Unix seconds in UTC, turned into local time, shifted by
		/// daysFromRegister, then cut to midnight plus hour. A first session on day D at 15:40,
		/// with daysFromRegister 2 and hour 19, gives day D+2 at 19:00. Returns null when that
		/// moment is not in the future.
		/// </summary>
		private PendingNotification CreatePendingWakeUpNotification(WakeUpNotification _wakeUpNotification)
		{
			DateTime wakeUpDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			wakeUpDate = wakeUpDate.AddSeconds(this.userModel.first_session);
			wakeUpDate = wakeUpDate.ToLocalTime();
			wakeUpDate = wakeUpDate.AddDays(_wakeUpNotification.daysFromRegister);

			wakeUpDate = wakeUpDate.Date.AddHours(_wakeUpNotification.hour).AddMinutes(0).AddSeconds(0);

			if (DateTime.Compare(wakeUpDate, DateTime.Now) <= 0)
			{
				return null;
			}

			string language_key = Language.Get(_wakeUpNotification.titleKey, "NATIVE");
			string tickerText = Language.Get(_wakeUpNotification.tickerKey, "NATIVE");
			string title;

			if (this.gameSettings == null)
			{
				title = language_key;
			}
			else
			{
				title = this.gameSettings.APP_NAME;
			}

			Debug.Log("#LocalPush# Creating pending notification with title " + title);
			return new PendingNotification(title, language_key, tickerText, _wakeUpNotification.trackingType, wakeUpDate, -1, false);
		}

		/// <summary>
		/// The delay is date minus now in whole seconds, truncated, so a date 90.7 s ahead becomes
		/// 90.
		/// </summary>
		private int SendNotification(string _title, string _subTitle, string _tickerText, string _trackingType, DateTime _date, int _badgeNumber)
		{
			Debug.Log("#LocalPush# Scheduling notification with title " + _title + " to be shown at " + _date.ToLongTimeString());
			AndroidNotificationConfiguration localHitNotification = new AndroidNotificationConfiguration(
				(long)( _date.Subtract(DateTime.Now) ).TotalSeconds,
				_title,
				_subTitle,
				_tickerText
			);

			localHitNotification.extraData = _trackingType;
			localHitNotification.smallIcon = "notification_icon_small";
			localHitNotification.largeIcon = "notification_icon_big";

			// Without game settings the plugin's own background color is kept.
			if (this.gameSettings != null)
			{
				Color32 notificationBackgroundColor = this.gameSettings.NOTIFICATION_ICON_BACKGROUND_COLOR;
				// Packs the colour as ARGB with alpha in the top byte, so (r 0, g 128, b 64, a
				// 255) becomes 0xFF008040, which is negative as an int.
				int backgroundColor = ( notificationBackgroundColor.a & 0xFF ) << 24 | ( notificationBackgroundColor.r & 0xFF ) << 16 | ( notificationBackgroundColor.g & 0xFF ) << 8 | ( notificationBackgroundColor.b & 0xFF );
				localHitNotification.color = backgroundColor;
			}

			return EtceteraAndroid.scheduleNotification(localHitNotification);
		}

		/// <summary>
		/// Cancels each stored id, then everything else the plugin scheduled, and empties the id
		/// list. It then drops stored notifications whose date has passed and saves. Keys are
		/// copied first so entries can be removed during the loop.
		/// </summary>
		private void CancelNotifications()
		{
			Debug.Log("#LocalPush# Canceling previous scheduled notifications.");

			//Cancels play notifications
			for (int i = 0; i < this.playNotificationIds.Count; i++)
			{
				EtceteraAndroid.cancelNotification(this.playNotificationIds[i]);
			}

			EtceteraAndroid.cancelAllNotifications();

			this.playNotificationIds.Clear();

			foreach (int id in new List<int>(this.pendingNotifications.Keys))
			{
				if (this.pendingNotifications[id].date <= DateTime.Now)
				{
					this.pendingNotifications.Remove(id);
				}
			}

			this.SaveNotifications();
		}

		/// <summary>
		/// Returns the smallest non-negative key not yet used, so with keys {0, 1, 3} it returns 2.
		/// </summary>
		private int GetNextNotificationId()
		{
			int result = 0;

			while (this.pendingNotifications.ContainsKey(result))
			{
				result++;
			}

			return result;
		}

		/// <summary>
		/// Builds a notification that is neither stored nor saved (dictionaryId -1), due _seconds
		/// from now, for generators to return.
		/// </summary>
		public PendingNotification CreateFakeNotification(string _title, string _subTitle, string _tickerText, string _trackingType, double _seconds)
		{
			return new PendingNotification(_title, _subTitle, _tickerText, _trackingType, _seconds, -1, false);
		}

		/// <summary>
		/// Stores and saves the notification at once; it is scheduled on the next send pass, and
		/// the returned id is what RemoveNotification takes.
		/// </summary>
		public int CreateNotification(string _title, string _subTitle, string _tickerText, string _trackingType, double _seconds)
		{
			int id = this.GetNextNotificationId();
			
			PendingNotification pn = new PendingNotification(_title, _subTitle, _tickerText,
				_trackingType, _seconds, id, true);

			this.pendingNotifications.Add(id, pn);
			this.SaveNotifications();
			return id;
		}

		/// <summary>
		/// The saved JSON maps ids to strings, and each string is parsed again as one notification
		/// in the form PendingNotification.ToString writes. trackingType may be absent and then
		/// reads as empty.
		/// </summary>
		private void LoadNotifications()
		{
			this.pendingNotifications = new Dictionary<int, PendingNotification>();
			
			if (PlayerPrefs.HasKey(KEY_PENDING_NOTIFICATIONS.ToString()))
			{
				Dictionary<string, object> jsonNotifications = Json.Deserialize(PlayerPrefs.GetString(KEY_PENDING_NOTIFICATIONS)) as Dictionary<string, object>;
				if (jsonNotifications != null)
				{
					foreach (KeyValuePair<string, object> pair in jsonNotifications)
					{
						Dictionary<string, object> jsonNotification = Json.Deserialize(pair.Value.ToString()) as Dictionary<string, object>;
						if (jsonNotification != null)
						{
							string title = jsonNotification["title"].ToString();
							string subTitle = jsonNotification["subTitle"].ToString();
							string tickerText = jsonNotification["tickerText"].ToString();
							string trackingType = "";
							if (jsonNotification.ContainsKey("trackingType"))
							{
								trackingType = jsonNotification["trackingType"].ToString();
							}
							DateTime date = DateTime.Parse(jsonNotification["date"].ToString());
							int id = int.Parse(jsonNotification["dictionaryId"].ToString());

							PendingNotification pendingNotification = new PendingNotification(title, subTitle, tickerText, trackingType, date, id, true);
							this.pendingNotifications.Add(id, pendingNotification);
						}
					}
				}
			}

			// Ids come back from the saved int array, so a fresh launch can cancel notifications
			// scheduled by an earlier one.
			this.playNotificationIds = new List<int>();
			if (PlayerPrefs.HasKey(KEY_PLAY_NOTIFICATION_IDS))
			{
				this.playNotificationIds.AddRange(PlayerPrefsX.GetIntArray(KEY_PLAY_NOTIFICATION_IDS));
			}
		}

		/// <summary>
		/// An empty id list deletes its key instead of saving an empty array; PlayerPrefs.Save
		/// writes both entries out immediately.
		/// </summary>
		private void SaveNotifications()
		{
			PlayerPrefs.SetString(KEY_PENDING_NOTIFICATIONS, Json.Serialize(this.pendingNotifications));
			if (this.playNotificationIds.Count == 0)
			{
				PlayerPrefsX.DeteleSingleKey(KEY_PLAY_NOTIFICATION_IDS);
			}
			else
			{
				PlayerPrefsX.SetIntArray(KEY_PLAY_NOTIFICATION_IDS, this.playNotificationIds.ToArray());
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// An id that is not stored leaves the dictionary unchanged, but the state is still saved.
		/// </summary>
		public void RemoveNotification(int id)
		{
			this.pendingNotifications.Remove(id);
			this.SaveNotifications();
		}

		private void OnNotificationReceived(string extraData)
		{
			Debug.Log("#LocalPush# OnNotificationReceived: " + extraData);
		}
	}
}
