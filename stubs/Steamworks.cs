// Stand-in for Steamworks.NET's SteamManager: no Steam client runs here, so it never initializes.
namespace Steamworks
{
    public static class SteamManager
    {
        public static bool Initialized { get { return false; } }
    }
}
