using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace zaltanix.localpushnotification
{
	/// <summary>
	/// A notification to schedule; both constructors move times outside the allowed hours into
	/// them.
	/// </summary>
	public class PendingNotification
	{
		public string title;
		public string subTitle;
		public string tickerText;
		public string trackingType;
		public int dictionaryId;
		public DateTime date;
		public bool isInDictionary;

		public PendingNotification(string _title, string _subTitle, string _tickerText, string _trackingType, double _seconds, int _dictionaryId, bool _isInDictionary)
		{
			this.title = _title;
			this.subTitle = _subTitle;
			this.tickerText = _tickerText;
			this.trackingType = _trackingType;
			// Times are counted from the moment of construction.
			this.date = DateTime.Now.AddSeconds(_seconds);
			this.dictionaryId = _dictionaryId;
			this.isInDictionary = _isInDictionary;

			//Prevents from notifying between 00:00 and 07:00.
			if (this.date.Hour < 8)
			{
				//If the notification will trigger between this period, moves it to 08:00 or another time of the same day.
				this.date = this.date.AddHours(8 - date.Hour);
			}
			else if (this.date.Hour > 22)
			{
				//If the notification will trigger between this 23:00, moves it to 08:00 of the next day.
				this.date = this.date.AddHours(9);
			}
		}

		public PendingNotification(string _title, string _subTitle, string _tickerText, string _trackingType, DateTime _date, int _dictionaryId, bool _isInDictionary)
		{
			this.title = _title;
			this.subTitle = _subTitle;
			this.tickerText = _tickerText;
			this.trackingType = _trackingType;
			this.date = _date;
			this.dictionaryId = _dictionaryId;
			this.isInDictionary = _isInDictionary;

			//Prevents from notifying between 00:00 and 07:00.
			if (this.date.Hour < 8)
			{
				//If the notification will trigger between this period, moves it to 08:00 or another time of the same day.
				this.date = this.date.AddHours(8 - date.Hour);
			}
			else if (this.date.Hour > 22)
			{
				//If the notification will trigger between this 23:00, moves it to 08:00 of the next day.
				this.date = this.date.AddHours(9);
			}
		}

		/// <summary>
		/// The saved form that LocalPushNotificationApi reads back: every field it loads, as JSON (a
		/// missing text is saved empty).
		/// </summary>
		public override string ToString()
		{
			return Json.Serialize(new Dictionary<string, object>
			{
				{ "title", title ?? "" }, { "subTitle", subTitle ?? "" }, { "tickerText", tickerText ?? "" },
				{ "trackingType", trackingType ?? "" }, { "date", date.ToString() }, { "dictionaryId", dictionaryId.ToString() }
			});
		}
	}
}
