// Stand-in for Steamworks.NET (Steamworks): Steam is a sign-in and ownership service, so this stand-in always
// refuses, as Steam does when the game was not started through it. RestartAppIfNecessary answers true, Init answers
// false, and every other call behaves as on an uninitialised Steam (nothing happens, false or empty is returned).
// There is deliberately no way to make it succeed.
using System;
using System.Text;

namespace Steamworks
{
    public readonly struct AppId_t
    {
        public readonly uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value) => new AppId_t(value);
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public static class SteamAPI
    {
        /// <summary>Always true: the game was not started through Steam, so the caller is told to quit.</summary>
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) => true;

        /// <summary>Always false: there is no signed-in Steam client.</summary>
        public static bool Init() => false;

        public static void Shutdown()
        {
        }

        public static void RunCallbacks()
        {
        }
    }

    /// <summary>Struct-layout check of the native binding; there is no native binding, so nothing mismatches.</summary>
    public static class Packsize
    {
        public static bool Test() => true;
    }

    /// <summary>Binary version check; there are no binaries, so nothing is of a wrong version.</summary>
    public static class DllCheck
    {
        public static bool Test() => true;
    }

    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
        }
    }

    public static class SteamApps
    {
        /// <summary>Empty: no Steam client to ask.</summary>
        public static string GetCurrentGameLanguage() => string.Empty;
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string pchName) => false;

        public static bool StoreStats() => false;
    }

    /// <summary>A Steam callback registration; Steam never runs, so it is never called.</summary>
    public sealed class Callback<T>
    {
        private Callback()
        {
        }

        public static Callback<T> Create(Action<T> func) => new Callback<T>();
    }
}
