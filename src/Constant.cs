/*
 * Holds game-wide numeric and string constants, plus a helper that turns 0–255 colour channels
 * into the 0–1 floats Unity's Color expects.
 */
using UnityEngine;

public static class Constant
{
    public const int AP_MAX = 100;
    public const float AP_RECOVER_INTERVAL = 360f;
    public const bool CDKEY_SWITCH = true;
    public const int GROW_FUND_NEED_VIP_LEVEL = 2;
    public const int LOC_WELCOME_MAX_NUMBER = 3;
    public const int MONTH_CARD_RECHARGE_ID = 2001;
    public const int MONTH_CARD_RECHARGE_ID2 = 2002;
    public const int PK_ARMY_MAX_COUNT = 3;

    /// <summary>
    /// For (255, 128, 0, 255) this gives about (1, 0.502, 0, 1); values outside 0–255 are not
    /// clamped.
    /// </summary>
    public static Color ColorByteToFloat(int r, int g, int b, int a)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }
}

public static class ConstString
{
    /// <summary>
    /// GameSystem.TotalPopulationLimit counts only building levels whose Effect equals this string.
    /// </summary>
    public const string HOUSE_CONTAINER = "house_container";
    public const string MEDICAL_HOUSE = "medical_house";
    public const string TOWER = "tower";
    public const string WALL = "wall";
    public const string STORE_HOUSE = "store_house";
    public const string POST_HOUSE = "post_house";
}
