/// <summary>
/// Keys for values kept through Saving. Several act as prefixes joined to a number to form one key
/// per item: WEAPON_FREE_TRIES_ID and WEAPON_LEVEL_ID with a weapon's equipment id,
/// CONSUMABLE_COUNT_ID with a consumable id, and EQUIPMENT_ID with an equipment id. Each key must
/// stay distinct, since two names sharing a string would read and overwrite the same saved value.
/// </summary>
public class SaveIDs
{
    public const string MEDALS = "a";
    public const string SCRAP = "b";
    public const string COURSE_MEDAL_ID = "_";
    public const string COURSE_ATTEMPTS_ID = "-";
    public const string EQUIPMENT_ID = "e";
    public const string MEDALS_UNCOUNTED = "f";
    public const string NEXT_SPONSORSHIP_NOTIFICATION = "g";
    public const string NEXT_SPONSORSHIP_BRAND = "h";
    public const string BEST_FOR_EVENT_ID = "i";
    public const string MUSIC = "j";
    public const string IAPS_PURCHASED = "k";
    public const string WEAPONS_PURCHASED = "l";
    public const string DUPLICATE_GIFTS = "m";
    public const string WEAPON_FREE_TRIES_ID = "n";
    public const string CLEARED_ALL = "o";
    public const string NEW_INDICATION = "p";
    public const string SELECTED_EQUIPMENT = "q";
    public const string VERSION = "r";
    public const string INTERNAL_NOTIFICATION_SETTING = "s";
    public const string WEAPON_LEVEL_ID = "t";
    public const string CONSUMABLE_COUNT_ID = "u";
    public const string BLUR_ONOFF = "v";
    public const string REPLAY_RECORDING = "w";
    public const string BLUR_SETTING_STANDALONE = "x";

}
