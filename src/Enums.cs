/// <summary>
/// Declares the id and mode enums used across the game. Many have explicit values because code
/// casts raw ints from tables and the login reply straight to them, as GameSystem does for
/// buildings, heroes, soldiers, resources, workers and props. DynamicAtlasEnum is used by name
/// instead, to form bundle paths.
/// </summary>
public enum ActivityId
{
    None = 0,
    LoginReward = 1,
    MonthCheckIn = 2,
    DailyTask = 3,
    ChiBaoZi = 4,
    CityLevelUp = 5,
    GrowFund = 6,
    HeroLevelUp = 7,
    OnlineReward = 8,
    YBReward = 9,
    MonthCardGroupPurchase = 10,
    ExchangeCode = 11,
}

public enum ActivityState
{
    Start = 0,
    Finish = 1,
    Received = 2,
}

public enum ConfirmStyle
{
    NoButton = 0,
    Yes = 1,
    YesNo = 2,
}

public enum XiaoChanStyle
{
    normal = 0,
    naughty = 1,
    auto = 2,
}

public enum PropId
{
    RenamingProp = 1,
}

public enum RenameType
{
    NewName = 0,
    UseRenameCard = 1,
}

public enum UIPageIndex
{
    None = 0,
    Building = 1,
    Hero = 2,
    Training = 3,
    Workshop = 4,
    Vassal = 5,
    CityDetail = 6,
    Family = 7,
}

public enum BuildingId
{
    House = 1,
    MedicalHouse = 2,
    Tower = 3,
    Wall = 4,
    StoreHouse = 5,
    PostHouse = 6,
    ArmyTrainHouse = 7,
    HeroTrainHouse = 8,
    ArmyAcademy = 9,
}

/// <summary>
/// At login, any state other than Normal makes GameSystem resume the building timer with the
/// remaining time.
/// </summary>
public enum BuildState
{
    Normal = 0,
    Building = 1,
    Upgrade = 2,
}

public enum SoldierId
{
    Infantry = 1,
    Archer = 2,
    Cavalry = 3,
    Shieldman = 4,
}

public enum HeroId
{
    LiuBei = 1,
    GuanYu = 2,
    ZhangFei = 3,
    ZhaoYun = 4,
}

/// <summary>
/// Values are cast straight from table and reply ids, so the gap between 4 and 11 is kept and a new
/// member needs the matching number.
/// </summary>
public enum ResourceId
{
    Food = 1,
    Wood = 2,
    Iron = 3,
    Leather = 4,
    Spear = 11,
    Bow = 12,
    Horse = 13,
    Shield = 14,
}

public enum WorkerId
{
    Civilian = 1,
}

public enum ItemType
{
    Resource = 1,
    YuanBao = 2,
    Prop = 3,
    Hero = 4,
    Soldier = 5,
    HeroSoul = 6,
}

public enum StaticAtlasEnum
{
    Battle,
    Main,
    MainGray,
    Person,
    PersonAnimation,
    Resource,
    StableUse,
    Task,
    VIP,
}

public enum StaticFontEnum
{
    FZL2JW,
    LTCHJ,
    LTHJ,
}

/// <summary>
/// GameSystem starts in Loading and switches to Menu at the end of InitFromLogin.
/// </summary>
public enum GameState
{
    Loading = 0,
    Menu = 1,
    Battle = 2,
}

public enum GamePhase
{
    Normal = 0,
}

public enum BattleType
{
    Invade = 0,
    AttackCity = 1,
}

public enum GameActiveType
{
    Install = 1,
    Update = 2,
}

/// <summary>
/// A member's name is used for both the bundle file and the asset loaded from it.
/// </summary>
public enum DynamicAtlasEnum
{
    Building = 0,
}

public enum SkillVFX
{
}

public enum sfxClipName
{
    sfx_button_press,
    sfx_page_1,
    sfx_page_3,
}

public enum npcClipName
{
    sound_npc_xiaochan_4,
    sound_npc_xiaochan_10,
    sound_npc_xiaochan_11,
}
