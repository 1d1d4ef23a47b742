/*
 * Names the game's achievements. None comes first, so it is the default value, and every other
 * member has a matching constant in GPGSIds.
 */
namespace Common.Achievements
{
    public enum AchievementsNames
    {
        None,
        Private,
        Lieutenant,
        Marksman,
        Sniper,
        Sharpshooter,
        Unstoppable,
        EasyPeasy,
        Canny,
        GetLucky,
        Bombardment,
        Survivor,
        FirstRate,
        Outstanding,
        Explorer,
        QuickGun
    }
}
