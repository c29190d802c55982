using System.Collections.Generic;
using UnityEngine;

// Remembers, across sessions, which one-time help tips the player has already seen.
public static class OnceHelpTipRecorder
{
    private const string PrefsKey = "OnceHelpTips";
    private static HashSet<string> shownTips = new HashSet<string>();

    public static void Init()
    {
        shownTips = new HashSet<string>(PlayerPrefs.GetString(PrefsKey, string.Empty).Split('\n'));
    }

    // True the first time a tip is asked for, and records it.
    public static bool FirstTime(string tip)
    {
        if (!shownTips.Add(tip))
            return false;
        PlayerPrefs.SetString(PrefsKey, string.Join("\n", shownTips));
        return true;
    }
}
