/*
 * Drives the multiplayer menu with scripted UI commands and checks the Mirror outcomes: hosting on
 * a typed port, joining a typed address, lobby entries, starting a round and leaving it. host() is
 * the shared entry point, and RoundTests also uses it to open a lobby. listening() checks whether
 * a port is actually open by connecting to it over TCP. Each test hosts on its own port, so a
 * probe cannot be satisfied by another test's server.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Mirror;
using UnityEngine;
using Xunit;

public class NetworkTests : Game
{
    public static void host(int port)
    {
        // Opens the Multiplayer menu, types the port, clicks Host, then waits 0.1 s so callers
        // inspect a host that has had time to start.
        run("click Canvas/Main/Multiplayer", "type Canvas/Multi/Port/TextBox " + port, "click Canvas/Multi/Host", "wait 0.1");
    }

    static bool listening(int port)
    {
        // A connection succeeds only if something accepts on that localhost port. It is closed at
        // once, and a refused connection raises SocketException, which reads as "not listening".
        try { new TcpClient("localhost", port).Close(); return true; }
        catch (SocketException) { return false; }
    }

    [Fact]
    public void HostListensOnTheTypedPortAndSavesIt()
    {
        host(7791);
        Assert.True(listening(7791));
        Assert.Equal("7791", PlayerPrefs.GetString("port"));
        Assert.Single(all<NetworkRoomPlayerCustom>());
        // Clicking Host while already hosting must not add a second player; numPlayers stays at 1.
        run("click Canvas/Multi/Host", "wait 0.1");
        Assert.Equal(1, NetworkManager.singleton.numPlayers);
        // Leaves the menu, clears the port box and reopens it; the box is expected to be refilled
        // from the saved port.
        run("click Canvas/Multi/back", "type Canvas/Multi/Port/TextBox", "click Canvas/Main/Multiplayer");
        Assert.Contains("Canvas/Multi/Port/TextBox/Text Area/Text: 7791", show());
        NetworkManager.singleton.StopHost();
        // With the port box empty, hosting falls back to 7777 and does not overwrite the saved
        // 7791.
        run("type Canvas/Multi/Port/TextBox", "click Canvas/Multi/Host");
        Assert.True(listening(7777));
        Assert.Equal("7791", PlayerPrefs.GetString("port"));
    }

    [Fact]
    public void JoinConnectsToTheTypedAddressOnlyWhenOneIsTyped()
    {
        // Join with a port but no address must neither start a client nor save an "ip" preference.
        run("click Canvas/Main/Multiplayer", "type Canvas/Multi/Port/TextBox 7792", "click Canvas/Multi/Join");
        Assert.False(NetworkClient.active);
        Assert.False(PlayerPrefs.HasKey("ip"));
        // With an address typed but nothing listening on 7792 yet, the client does not end up
        // connected.
        run("type Canvas/Multi/IpAddress/TextBox localhost", "click Canvas/Multi/Join");
        Assert.False(NetworkClient.isConnected);
        // A plain TCP listener accepting the connection is enough for the assertion that
        // NetworkClient is connected.
        TcpListener server = new TcpListener(IPAddress.Loopback, 7792);
        server.Start();
        run("click Canvas/Multi/Join");
        Assert.True(NetworkClient.isConnected);
        Assert.Equal("localhost", PlayerPrefs.GetString("ip"));
        Assert.Equal("7792", PlayerPrefs.GetString("port"));
        server.Stop();
    }

    [Fact]
    public void LobbyEntryShowsReadinessAndName()
    {
        host(7793);
        // A second room player is instantiated locally, next to the one the host created.
        Object.Instantiate(((NetworkRoomManager)NetworkManager.singleton).roomPlayerPrefab, Vector3.zero, Quaternion.identity);
        string lobby = show();
        Assert.Contains("RoomPlayer(Clone)/rdy/Text: Ready Up", lobby);
        Assert.DoesNotContain("status", lobby);
        // Nametags are expected to be "testName" followed by three digits.
        Assert.Matches(new Regex(@"RoomPlayer\(Clone\)/nametag: testName\d{3}"), lobby);
        run("click RoomPlayer(Clone)/rdy");
        Assert.Single(new Regex(@"nametag: testName").Matches(show()));
        Assert.Contains("RoomPlayer(Clone)/rdy/Text: Cancel", show());
        Assert.Contains("RoomPlayer(Clone)/status: Ready", show());
        run("click RoomPlayer(Clone)/rdy");
        Assert.Contains("RoomPlayer(Clone)/rdy/Text: Ready Up", show());
        Assert.DoesNotContain("status", show());
    }

    [Fact]
    public void RoundStartsWithAPlayerForEachRoomPlayer()
    {
        host(7794);
        // Leaves the lobby and presses Play, which is expected to load the "Multiplayer" scene.
        run("click Canvas/Multi/back", "click Canvas/Main/Play", "wait 0.1");
        NetworkRoomManager room = find<NetworkRoomManager>();
        Assert.True(NetworkManager.IsSceneActive("Multiplayer"));
        Assert.Single(all<Player>());
        Assert.Equal(find<Player>(), find<Director>().player);
        Assert.Equal(room.numPlayers, room.playersInScene);
        // The lobby's player name carries over to the spawned Player.
        Assert.Equal(room.playername, find<Player>().playerName);
    }

    [Fact]
    public void LeaveStopsTheNetworkAndHostWorksAgain()
    {
        host(7795);
        // Readying starts the round; Escape opens the pause menu that holds Leave.
        run("click RoomPlayer(Clone)/rdy", "key Escape", "wait 0.1");
        Assert.True(NetworkManager.IsSceneActive("Multiplayer"));
        run("click Canvas/PauseMenu/Leave", "wait 0.1");
        Assert.True(NetworkManager.IsSceneActive("Menu"));
        Assert.False(listening(7795));
        // After leaving, the room manager must not be duplicated and no room players remain, so
        // hosting again on the same port yields exactly one.
        Assert.Single(all<NetworkRoomManager>());
        Assert.Empty(all<NetworkRoomPlayer>());
        host(7795);
        Assert.True(listening(7795));
        Assert.Single(all<NetworkRoomPlayer>());
    }
}
