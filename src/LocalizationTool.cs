/*
 * Static wrapper that forwards text lookups and key checks to TextManager.
 */
using GOLib;
using UnityEngine;

public class LocalizationTool
{
    public static string GetText(string key){
        return TextManager.GetText (key);
    }
    public static bool HasKey(string key){
        return TextManager.HasKey (key);
    }
}
