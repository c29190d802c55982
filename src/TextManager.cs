/*
 * Resolves localization keys through DataManager, returning the translated text when an entry
 * exists and otherwise the key itself; null passes through unchanged.
 */
using UnityEngine;
using SLGSanGuo.DataClass;

public class TextManager
{
	//多语言文本
	public static string GetText(string key)
	{
		if (key != null) {
			TextData textData = DataManager.GetTextData (key);
			if (textData != null) {
				key = textData.text;
			}
		}
		return key;
	}

	public static bool HasKey(string key)
	{
		if (key != null) {
			TextData textData = DataManager.GetTextData (key);
			return textData != null;
		}
		return false;
	}
}
