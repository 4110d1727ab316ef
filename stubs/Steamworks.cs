// Stand-in for Steamworks, a sign-in service that is not rebuilt: the example sets the signed-in
// user and the lobby's members.
namespace Steamworks;

public struct SteamId
{
    public ulong Value;
}

public struct Friend
{
    public SteamId Id { get; internal set; }
    public string Name { get; internal set; }
}

public static class SteamClient
{
    public static string Name { get; internal set; }
    public static SteamId SteamId { get; internal set; }
}
