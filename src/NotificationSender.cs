/*
 * Reschedules local notifications on each OnApplicationPause call outside the "preloader" scene.
 * All pending ones are cancelled, then a lives-restored notice may be scheduled, followed by seven
 * reminders with random texts. The lives notice and the reminders are placed only when their
 * firing time falls between 09:00 and 20:59 local time. The reminders are pushed later by the
 * lives restore span. PlayerPrefs keep the time and span of the last lives notice between runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationSender : MonoBehaviour 
{

		public const int SPAN_DAYS_1 = 2;
		public const int SPAN_DAYS_2 = 5;
		public const int SPAN_DAYS_3 = 7;
		public const int SPAN_DAYS_4 = 10;
		public const int SPAN_DAYS_5 = 14;
		public const int SPAN_DAYS_6 = 17;
		public const int SPAN_DAYS_7 = 21;

		

		private void OnApplicationPause (bool isPaused)
		{
		
				// Runs on both pause and resume, since isPaused is not checked.
				LocalNotificationManager.PushwooshStart ();
		
				if (Application.loadedLevelName != "preloader") {
						LocalNotificationManager.CancelAllNotifications ();
						AddNotifications ();
				}
		}

		private void AddNotifications ()
		{
				// check deleaying notification

				string prevDateString = PlayerPrefs.GetString ("LastNotification");

				int prevNotificationSpan = PlayerPrefs.GetInt ("prevSpan");

				bool allowSkipNotification = true;
				// If the last lives notice was stored under 24 hours ago and its span has already
				// passed, no lives notice is scheduled; e.g. stored 3 hours ago with a 1800-second
				// span, 10800 s exceeds 1800, so it is skipped.
				if (string.IsNullOrEmpty (prevDateString) == false && prevNotificationSpan > 0) {
						DateTime prevDateNotification = DateTime.Parse (prevDateString);
			
						var span = DateTime.Now - prevDateNotification;
			
						if (span.TotalHours < 24 && span.TotalSeconds > prevNotificationSpan) {

								allowSkipNotification = false;
						}

				}
				// add livetimer notifications
				int livesSpan = -1;
				if (allowSkipNotification) {

						if (UserDataHolder.GetLives () < Constants.MAX_LIVES) {
								livesSpan = (int)UserDataHolder.GetLiveTimeSpan ();
								if (livesSpan > 0) {
										DateTime targetTime = DateTime.Now.AddSeconds (livesSpan);
										
										// SPAN_DAYS_7 is 21 here, used as the hour limit rather
										// than a day count.
										if (targetTime.Hour >= 9 && targetTime.Hour < SPAN_DAYS_7) {
												
												string name = LangManager.GetText (LangElement.appTitle);
												string notificationText = LangManager.GetText (LangElement.noti_lives_restored);
												
												LocalNotificationManager.SendOneShotNotification (livesSpan, name,notificationText);
												
												PlayerPrefs.SetString ("LastNotification", DateTime.Now.ToString ("yyyy.MM.dd HH:mm:ss"));
												
												PlayerPrefs.SetInt ("prevSpan", livesSpan);
										}
								}
						}


						
				}
				
				//send other 
				int livesSpanShift = 0;
				// The shift uses livesSpan whenever it was positive, even when the hour check kept
				// the lives notice from being sent.
				if (livesSpan > 0) {
						livesSpanShift += livesSpan;
				}
		
				DateTime checkDateTime = DateTime.Now;
				checkDateTime = checkDateTime.AddSeconds (livesSpanShift);
				if (checkDateTime.Hour >= 9 && checkDateTime.Hour < SPAN_DAYS_7) {

						List<LangElement> randomTexts = new List<LangElement> () {
								LangElement.noti_random1,
								LangElement.noti_random2,
								LangElement.noti_random3,
								LangElement.noti_random4,
						};

						List<NotificationData> notificationSpans = new List<NotificationData> () {
								new NotificationData(GetRandomizedText(randomTexts),SPAN_DAYS_1),
								new NotificationData(GetRandomizedText(randomTexts),SPAN_DAYS_2),
								new NotificationData(GetRandomizedText(randomTexts),SPAN_DAYS_3),
								new NotificationData(GetRandomizedText(randomTexts),SPAN_DAYS_4),
								new NotificationData(GetRandomizedText(randomTexts),SPAN_DAYS_5),
								new NotificationData(GetRandomizedText(randomTexts),SPAN_DAYS_6),
								new NotificationData(GetRandomizedText(randomTexts),SPAN_DAYS_7),
						};
				
						string name = LangManager.GetText (LangElement.appTitle);
						foreach (NotificationData data in notificationSpans) {

								// Each reminder fires its day count in seconds plus the shift
								// after now; texts are drawn independently, so repeats are
								// possible.
								LocalNotificationManager.SendOneShotNotification (data.SpanSeconds + livesSpanShift, name, data.Text);
						}
				} else {
						Debug.Log ("notifiaction info late time");
				}
		}

		private string GetRandomizedText (List<LangElement> list)
		{
				// Range with int bounds excludes the maximum, so the index runs from 0 to Count
				// minus 1.
				int index = UnityEngine.Random.Range (0, list.Count);
				return LangManager.GetText (list [index]);
		}

}

public class NotificationData
{
		public string Text;
		public int SpanSeconds;

		public NotificationData (string text, int spanDays)
		{
				Text = text;
				// Converts days to seconds, e.g. 2 days gives 172800.
				SpanSeconds = spanDays * 60 * 60 * 24;
		}
}
