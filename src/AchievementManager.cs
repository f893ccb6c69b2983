namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Names the achievement log channel; achievements themselves are unlocked through
    /// AchievementAsset and SteamManager.
    /// </summary>
    public static class AchievementManager
    {
    }
}
