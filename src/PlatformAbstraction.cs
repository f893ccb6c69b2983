namespace Prinetix.Swaperoo
{
    /// <summary>
    /// The store platform this build ships on; the PC (standalone) build ships on Steam.
    /// </summary>
    public static class PlatformAbstraction
    {
        public enum PlatformName
        {
            None,
            Steam
        }

#if UNITY_STANDALONE
        public static PlatformName Platform => PlatformName.Steam;
#else
        public static PlatformName Platform => PlatformName.None;
#endif
    }
}
