/*
 * Schedules local notifications on Android through a native Java class. StartNotification first
 * cancels all pending ones, then queues daily reminders at 12, 18 and 21 o'clock, one for the
 * first building found under construction, and one for when AP refills. All scheduling ends in the
 * DateTime overload of NotificationMessage, which turns the target time into a millisecond delay
 * from now. Reminders with an explicit id reuse it each time, while the rest take a rolling id
 * persisted in PlayerProfile. On other platforms nothing is scheduled or cancelled, though game
 * data is still read.
 */
using UnityEngine;

public class NotificationManager
{
    public enum NotificationExecuteMode
    {
        Inexact,
        Exact,
        ExactAndAllowWhileIdle
    }

    private static string fullClassName = "com.go.SLGSanGuo.UnityNotificationManager";
    private static string mainActivityClassName = "com.go.SLGSanGuo.UnityPlayerNativeActivity";

    /// <summary>
    /// Rolling ids run 0 to MaxId and wrap to 0; the three fixed ids sit just above MaxId, so they
    /// never collide with a rolling id.
    /// </summary>
    private const int MaxId = 1073741823;
    private const int BaoZiId1 = 1073741824;
    private const int BaoZiId2 = 1073741825;
    private const int BaoZiId3 = 1073741826;


    private static int notificationID = 0;
    public static void StartNotification()
    {
        // Everything is cancelled first, so each call leaves only the freshly computed set
        // scheduled.
        CleanNotification(false);
        NotificationEatBaoZi();
        NotificationBuildFinish();
        NotificationAPFull();
    }

    public static void CleanNotification(bool delay = true)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass(fullClassName);
            if (jc != null)
                jc.CallStatic("CancelAll");
        }
    }

    static System.Collections.IEnumerator DoClearNotification()
    {
        yield return new WaitForSeconds(0.1f);
    }

	//吃包子通知，中午，下午，傍晚
    private static void NotificationEatBaoZi()
    {
        string message = TextManager.GetText("notification_eat_bao_zi");
		// Past hours roll to tomorrow: called at 19:00, the 12 and 18 reminders first fire
		// tomorrow and the 21 one today.
		NotificationMessage(message, 12, true, BaoZiId1);
		NotificationMessage(message, 18, true, BaoZiId2);
		NotificationMessage(message, 21, true, BaoZiId3);
    }

	//建筑建造完成
    private static void NotificationBuildFinish()
    {
        if (GameSystem.Buildings == null)
            return;

        foreach (Building building in GameSystem.Buildings.Values)
        {
			if (building != null && building.BuildState == BuildState.Building)
            {
                string message = string.Format(TextManager.GetText("notification_build_finish"), building.NameText);
				// Only the first building in Building state, in dictionary enumeration order, gets
				// a notification, due after its remaining seconds.
				System.DateTime newDate = System.DateTime.Now.AddSeconds(building.BuildingRemainingTime);
                NotificationMessage(message, newDate, false);
				break;
            }
        }
    }

	//体力恢复完成
	private static void NotificationAPFull()
	{
		string message = TextManager.GetText ("notification_ap_full");
        //尚未新用户加载.
        if (!NetworkManager.Instance.neverEnterGame 
            && Player.AP < Constant.AP_MAX + DataManager.GetVipData (Player.Vip).ApPlus) {
			// The target is AP_MAX plus the VIP bonus; e.g. target 100, APFloat 97.5 and interval
			// 360 give a 900-second delay. Skipped when neverEnterGame is set or AP is at target.
			float apGap = Constant.AP_MAX + DataManager.GetVipData (Player.Vip).ApPlus - Player.APFloat;
			float timeGap = apGap * Constant.AP_RECOVER_INTERVAL;
			System.DateTime newDate = System.DateTime.Now.AddSeconds (timeGap);
			NotificationMessage (message, newDate, false);
		}
	}

    private static void NotificationMessage(string message, int hour, bool isRepeatDay, int specifyId=0)
    {
        int nowYear = System.DateTime.Now.Year;
        int nowMonth = System.DateTime.Now.Month;
        int nowDay = System.DateTime.Now.Day;

        // Today's date at the given hour, with minutes and seconds zeroed.
        System.DateTime newDate = new System.DateTime(nowYear, nowMonth, nowDay, hour, 0, 0);
		NotificationMessage(message, newDate, isRepeatDay, specifyId);
    }

    private static void NotificationMessage(string message, System.DateTime newDate, bool isRepeatDay, int specifyId = 0)
    {
        // Only repeating notifications move forward a day; a past one-shot time stays past and
        // yields a negative delay.
        if (newDate < System.DateTime.Now && isRepeatDay)
        {
            newDate = newDate.AddDays(1);
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            if (specifyId <= 0)
            {
                // Reloaded from PlayerProfile each call and saved after incrementing, so rolling
                // ids keep advancing across sessions.
                notificationID = PlayerProfile.LoadAndroidNotificationID();
                AndroidJavaClass jc = new AndroidJavaClass(fullClassName);
                if (jc != null)
                {
                    if (isRepeatDay)
                    {
                        // All arguments are strings: id, delay in milliseconds, message, a repeat
                        // interval of 86400000 ms (one day) and the activity class name.
                        jc.CallStatic("SetRepeatingNotification", notificationID.ToString(),
                                          ((long)(newDate - System.DateTime.Now).TotalMilliseconds).ToString(), message, 
                                          86400000.ToString(), mainActivityClassName);
                    }
                    else
                    {
                        jc.CallStatic("SetNotification", notificationID.ToString(),
                                          ((long)(newDate - System.DateTime.Now).TotalMilliseconds).ToString(), message, mainActivityClassName);
                    }

                    if (notificationID == MaxId)
                        notificationID = 0;
                    else
                        notificationID += 1;

                    PlayerProfile.SaveAndroidNotificationID(notificationID);
                }
            }
            else
            {
                AndroidJavaClass jc = new AndroidJavaClass(fullClassName);
                if (jc != null)
                {
                    // Only the fixed-id path catches native exceptions, logging them as warnings.
                    try
                    {
                        if (isRepeatDay)
                        {
                            jc.CallStatic("SetRepeatingNotification", specifyId.ToString(),
                                              ((long)(newDate - System.DateTime.Now).TotalMilliseconds).ToString(), message,
                                              86400000.ToString(), mainActivityClassName);
                        }
                        else
                        {
                            jc.CallStatic("SetNotification", specifyId.ToString(),
                                              ((long)(newDate - System.DateTime.Now).TotalMilliseconds).ToString(),
                                              message, mainActivityClassName);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogWarning(ex.ToString());
                    }
                }
            }
        }
    }
}
