/*
 * Keeps the Android notification ID in PlayerPrefs. Loading gives 0 when none was saved, and
 * saving writes to disk at once.
 */
using UnityEngine;

public static class PlayerProfile
{
    const string AndroidNotificationIDKey = "AndroidNotificationID";

    public static int LoadAndroidNotificationID()
    {
        return PlayerPrefs.GetInt(AndroidNotificationIDKey, 0);
    }

    public static void SaveAndroidNotificationID(int id)
    {
        PlayerPrefs.SetInt(AndroidNotificationIDKey, id);
        PlayerPrefs.Save();
    }
}
