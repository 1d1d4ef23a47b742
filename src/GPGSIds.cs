/// <summary>
/// Holds achievement id strings as compile-time constants, one for each AchievementsNames member
/// except None. Because they are const, any assembly that reads them copies the values in when it
/// compiles, so changing a value here means rebuilding the code that uses it. Code that looks ids
/// up by achievement must keep its mapping in step with these names.
/// </summary>
public static class GPGSIds
{
    public const string achievement_private = "ACHIEVEMENT_ID_PRIVATE";
    public const string achievement_lieutenant = "ACHIEVEMENT_ID_LIEUTENANT";
    public const string achievement_marksman = "ACHIEVEMENT_ID_MARKSMAN";
    public const string achievement_sniper = "ACHIEVEMENT_ID_SNIPER";
    public const string achievement_sharpshooter = "ACHIEVEMENT_ID_SHARPSHOOTER";
    public const string achievement_unstoppable = "ACHIEVEMENT_ID_UNSTOPPABLE";
    public const string achievement_easypeasy = "ACHIEVEMENT_ID_EASYPEASY";
    public const string achievement_canny = "ACHIEVEMENT_ID_CANNY";
    public const string achievement_get_lucky = "ACHIEVEMENT_ID_GET_LUCKY";
    public const string achievement_bombardment = "ACHIEVEMENT_ID_BOMBARDMENT";
    public const string achievement_survivor = "ACHIEVEMENT_ID_SURVIVOR";
    public const string achievement_first_rate = "ACHIEVEMENT_ID_FIRST_RATE";
    public const string achievement_outstanding = "ACHIEVEMENT_ID_OUTSTANDING";
    public const string achievement_explorer = "ACHIEVEMENT_ID_EXPLORER";
    public const string achievement_quick_gun = "ACHIEVEMENT_ID_QUICK_GUN";
}
