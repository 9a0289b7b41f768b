// Stand-in for the Mirror network library, working in one process as a Mirror host does: server
// and local client are this program, so [Command] and [ClientRpc] calls run in place. The server
// listens for TCP connections on the transport's port and a client connects to one; no game state
// crosses between processes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public class SyncVarAttribute : Attribute { }
    public class CommandAttribute : Attribute { public bool ignoreAuthority; }
    public class ClientRpcAttribute : Attribute { }
    public class ServerAttribute : Attribute { }

    public class NetworkConnection { }

    public class NetworkIdentity : MonoBehaviour { public NetworkConnection connectionToClient; }

    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// True on every behaviour while the server listens; in Mirror it is true only on objects
        /// the server has spawned.
        /// </summary>
        public bool isServer { get { return NetworkServer.active; } }
        public bool isClient { get { return NetworkClient.active; } }
        public bool isLocalPlayer { get { return ClientScene.localPlayer && ClientScene.localPlayer.gameObject == gameObject; } }
        public NetworkConnection connectionToClient { get { return GetComponent<NetworkIdentity>()?.connectionToClient; } }
    }

    public class TelepathyTransport : MonoBehaviour { public ushort port = 7777; }

    public static class NetworkServer
    {
        static TcpListener listener;
        internal static List<GameObject> spawned = new List<GameObject>();
        public static bool active { get { return listener != null; } }

        internal static bool listen(int port)
        {
            try
            {
                TcpListener l = new TcpListener(IPAddress.Any, port);
                l.Start();
                listener = l;
                return true;
            }
            catch (SocketException e)
            {
                Console.Error.WriteLine("Server could not listen on " + port + ": " + e.Message);
                return false;
            }
        }

        internal static void stop()
        {
            listener?.Stop();
            listener = null;
        }

        /// <summary>
        /// Only records the object; Mirror's Spawn also creates it on the clients.
        /// </summary>
        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null) { spawned.Add(obj); }
        public static void Destroy(GameObject obj)
        {
            spawned.Remove(obj);
            UnityEngine.Object.Destroy(obj);
        }
    }

    public static class NetworkClient
    {
        static TcpClient client;
        public static bool active { get; private set; }
        public static bool isConnected { get; private set; }
        public static NetworkConnection connection { get; private set; }

        // With no address, the host's own client, connected at once.
        internal static void connect(string address, int port)
        {
            if (address != null)
            {
                try
                {
                    TcpClient c = new TcpClient();
                    // Blocks the frame for up to 3 s, unlike Mirror's client, which connects in
                    // the background.
                    if (!c.ConnectAsync(address, port).Wait(3000)) throw new TimeoutException();
                    client = c;
                }
                catch (Exception)
                {
                    Console.Error.WriteLine("Client could not connect to " + address + ":" + port);
                    return;
                }
            }
            active = isConnected = true;
            connection = new NetworkConnection();
        }

        internal static void stop()
        {
            client?.Close();
            client = null;
            active = isConnected = false;
            connection = null;
        }
    }

    public static class ClientScene
    {
        public static bool ready;
        public static NetworkIdentity localPlayer;
        public static void Ready(NetworkConnection conn) { ready = true; }
        /// <summary>
        /// Calls the manager in place; Mirror's AddPlayer sends a message to the server.
        /// </summary>
        public static void AddPlayer(NetworkConnection conn) { NetworkManager.singleton.OnServerAddPlayer(conn); }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        public int numPlayers { get; internal set; }

        void Awake()
        {
            if (singleton)
            {
                Destroy(gameObject);
                return;
            }
            singleton = this;
            DontDestroyOnLoad(gameObject);
            Host.loaded += sceneLoaded;
        }

        void OnDestroy()
        {
            if (!ReferenceEquals(singleton, this)) return;
            StopHost();
            Host.loaded -= sceneLoaded;
            singleton = null;
        }

        void sceneLoaded(string scene)
        {
            if (NetworkServer.active) OnServerSceneChanged(scene);
        }

        public static bool IsSceneActive(string scene) { return Host.active == scene; }
        public virtual void OnServerSceneChanged(string sceneName) { }
        internal virtual void OnServerAddPlayer(NetworkConnection conn) { }

        public void StartHost()
        {
            if (NetworkServer.listen(GetComponent<TelepathyTransport>().port)) NetworkClient.connect(null, 0);
        }

        public void StartClient() { NetworkClient.connect(networkAddress, GetComponent<TelepathyTransport>().port); }

        public void StopHost()
        {
            NetworkServer.stop();
            StopClient();
            foreach (GameObject o in NetworkServer.spawned) Destroy(o);
            NetworkServer.spawned.Clear();
            numPlayers = 0;
        }

        // Stops the local client alone; a host's server keeps running.
        public void StopClient()
        {
            NetworkClient.stop();
            ClientScene.ready = false;
            ClientScene.localPlayer = null;
        }
    }

    public class NetworkRoomManager : NetworkManager
    {
        public string RoomScene, GameplayScene;
        public GameObject roomPlayerPrefab;
        public string playername;
        public int playersInScene;

        internal override void OnServerAddPlayer(NetworkConnection conn)
        {
            GameObject room = Instantiate(roomPlayerPrefab, Vector3.zero, Quaternion.identity);
            DontDestroyOnLoad(room);
            NetworkServer.Spawn(room, conn);
            room.GetComponent<NetworkIdentity>().connectionToClient = conn;
            ClientScene.localPlayer = room.GetComponent<NetworkIdentity>();
            numPlayers++;
        }

        internal void readyChanged()
        {
            if (NetworkServer.active && FindObjectsOfType<NetworkRoomPlayer>().All(r => r.readyToBegin)) SceneManager.LoadScene(GameplayScene);
        }

        // Each room player gets a game player in the new scene.
        public override void OnServerSceneChanged(string sceneName)
        {
            if (sceneName == RoomScene) return;
            NetworkIdentity local = ClientScene.localPlayer;
            playersInScene = 0;
            foreach (NetworkRoomPlayer r in FindObjectsOfType<NetworkRoomPlayer>())
            {
                GameObject player = Instantiate(playerPrefab, new Vector3(2 * playersInScene, 0, 0), Quaternion.identity);
                player.GetComponent<NetworkIdentity>().connectionToClient = r.connectionToClient;
                NetworkServer.Spawn(player, r.connectionToClient);
                if (local && r.gameObject == local.gameObject) ClientScene.localPlayer = player.GetComponent<NetworkIdentity>();
                playersInScene++;
            }
        }
    }

    public class NetworkRoomPlayer : NetworkBehaviour
    {
        [SyncVar]
        public bool readyToBegin;

        [Command]
        public void CmdChangeReadyState(bool ready)
        {
            readyToBegin = ready;
            ((NetworkRoomManager)NetworkManager.singleton).readyChanged();
        }
    }
}
