// The engine's side of the game: the two scenes and the prefabs, in the plainest form that the
// scripts find by name.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Mirror;
using TMPro;

public static class Scenes
{
    /// <summary>
    /// A new object goes under parent, or at the root when parent is null. With active false, the
    /// object and everything under it stays inactive.
    /// </summary>
    static GameObject make(string name, Transform parent = null, bool active = true)
    {
        GameObject g = new GameObject(name);
        if (parent) g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    static TextMeshProUGUI text(string name, Transform parent, string value, bool active = true)
    {
        TextMeshProUGUI t = make(name, parent, active).AddComponent<TextMeshProUGUI>();
        t.text = value;
        return t;
    }

    static Transform button(string name, Transform parent, UnityAction call)
    {
        Button b = make(name, parent).AddComponent<Button>();
        b.onClick.AddListener(call);
        return b.transform;
    }

    static TMP_Dropdown dropdown(string name, Transform parent, params string[] options)
    {
        TMP_Dropdown d = make(name, parent).AddComponent<TMP_Dropdown>();
        // The caption shows the first option, matching the value 0 a new dropdown starts at. With
        // no options the caption is empty.
        d.captionText = text("Label", d.transform, options.Length > 0 ? options[0] : "");
        foreach (string o in options) d.options.Add(new TMP_Dropdown.OptionData(o));
        return d;
    }

    /// <summary>
    /// The field sits at name/TextBox and its text at TextBox/Text Area/Text, so commands address
    /// it as e.g. "Canvas/Multi/IpAddress/TextBox".
    /// </summary>
    static void input(string name, Transform parent)
    {
        GameObject box = make("TextBox", make(name, parent).transform);
        box.AddComponent<TMP_InputField>().textComponent = text("Text", make("Text Area", box.transform).transform, "");
    }

    /// <summary>
    /// Labels come in pairs of object name and text, so ("power", "Power: ") makes a text called
    /// power. An odd count throws on labels[i + 1].
    /// </summary>
    static void item(GameObject g, params string[] labels)
    {
        g.AddComponent<Button>();
        g.AddComponent<RectTransform>();
        text("name", g.transform, "");
        text("price", g.transform, "");
        for (int i = 0; i < labels.Length; i += 2) text(labels[i], g.transform, labels[i + 1]);
    }

    static GameObject body(string name, Vector3 position, bool kinematic)
    {
        GameObject g = make(name);
        g.transform.position = position;
        g.AddComponent<Rigidbody>().isKinematic = kinematic;
        g.AddComponent<Collider>();
        return g;
    }

    /// <summary>
    /// Prefabs are registered first because the scene builders below close over the objects they
    /// return.
    /// </summary>
    public static void register()
    {
        Host.prefab("Prefabs/Blood", g => { });
        Host.prefab("Prefabs/StoreItem", g => item(g));
        Host.prefab("Prefabs/StoreItemGun", g => item(g, "power", "Power: ", "firerate", "Fire rate: ", "magazine", "Magazine: "));
        GameObject bullet = Host.prefab("Prefabs/Bullet", g => { g.AddComponent<Rigidbody>(); g.AddComponent<Bullet>(); });
        GameObject bomb = Host.prefab("Prefabs/Bomb", g => { g.AddComponent<Rigidbody>(); g.AddComponent<Collider>().radius = 0.25f; g.AddComponent<Bomb>(); });
        GameObject enemy = Host.prefab("Enemy", g => { g.AddComponent<Collider>(); g.AddComponent<Enemy>(); });
        GameObject player = Host.prefab("Player", g =>
        {
            foreach (string part in new[] { "Cube.001", "Cube.002", "Cube.004", "Cylinder" }) make(part, g.transform).AddComponent<Renderer>();
            Transform guns = make("Guns", g.transform).transform;
            // These names equal the last word of the gun names. Gun.setType takes that word as
            // type, and Player.CmdgunSwap compares it with these child names.
            foreach (string type in new[] { "pistol", "sniper", "rifle", "shotgun" }) make(type, guns);
            g.AddComponent<NetworkIdentity>();
            g.AddComponent<Collider>();
            g.AddComponent<Rigidbody>();
            g.AddComponent<Player>();
        });
        GameObject roomPlayer = Host.prefab("RoomPlayer", g =>
        {
            g.AddComponent<NetworkIdentity>();
            NetworkRoomPlayerCustom room = g.AddComponent<NetworkRoomPlayerCustom>();
            // The button sends the opposite of the current ready state, so each click toggles it.
            room.rdy = button("rdy", g.transform, () => room.CmdChangeReadyState(!room.readyToBegin)).gameObject;
            text("Text", room.rdy.transform, "");
            room.status = text("status", g.transform, "Ready", false).gameObject;
            room.nametag = text("nametag", g.transform, "").gameObject;
        });

        Host.scene("Menu", () =>
        {
            GameObject net = make("Networker");
            NetworkRoomManager manager = net.AddComponent<NetworkRoomManager>();
            net.AddComponent<TelepathyTransport>();
            // readyChanged loads GameplayScene and OnServerSceneChanged skips RoomScene, so game
            // players are built only in "Multiplayer".
            manager.RoomScene = "Menu";
            manager.GameplayScene = "Multiplayer";
            manager.spawnPrefabs = new List<GameObject> { bullet, bomb, enemy };
            manager.roomPlayerPrefab = roomPlayer;
            manager.playerPrefab = player;

            GameObject menuObject = make("Menu");
            Menu menu = menuObject.AddComponent<Menu>();
            menuObject.AddComponent<Loader>().scene = "Multiplayer";

            Transform canvas = make("Canvas").AddComponent<Canvas>().transform;
            Transform main = make("Main", canvas).transform;
            // The numbers passed to toggle follow the order the panels are added under Canvas:
            // Main 0, Settings 1, Multi 2, KeyBindings 3.
            button("Play", main, menu.play);
            button("Multiplayer", main, () => menu.toggle(2));
            button("Settings", main, () => menu.toggle(1));
            button("KeyBindings", main, () => menu.toggle(3));
            button("Quit", main, menu.quit);

            Transform settings = make("Settings", canvas, false).transform;
            dropdown("Resolution", settings).onValueChanged.AddListener(menu.setRes);
            dropdown("Quality", settings, "Medium", "High", "Ultra");
            button("Fullscreen", settings, () => menu.onToggle(!menu.fullscreen));
            button("back", settings, () => menu.toggle(0));

            Transform multi = make("Multi", canvas, false).transform;
            input("IpAddress", multi);
            input("Port", multi);
            button("Host", multi, () => menu.startNet(0));
            button("Join", multi, () => menu.startNet(1));
            button("back", multi, () => menu.toggle(0));

            Transform keys = make("KeyBindings", canvas, false).transform;
            foreach (string action in new[] { "Shoot", "Reload", "Grenade", "Shop", "Pause" })
            {
                // Each pass of the loop captures its own action. ToLower turns "Shoot" into
                // "shoot", which is a key of KeyBindings.kb.
                Transform a = button(action, keys, () => menu.toggleListen(action.ToLower()));
                text("Label", a, "");
                text("Definition", a, action);
            }
            text("Message", keys, "Press a key", false);
            button("back", keys, () => menu.toggle(0));

            make("EventSystem").AddComponent<EventSystem>();
        });

        Host.scene("Multiplayer", () =>
        {
            GameObject directorObject = make("Director");
            Director director = directorObject.AddComponent<Director>();
            TimelineAsset timeline = new TimelineAsset();
            timeline.CreateTrack<TrackAsset>(null, "SoldierTrack");
            timeline.CreateTrack<TrackAsset>(null, "SoldierActivate");
            directorObject.AddComponent<PlayableDirector>().playableAsset = timeline;
            directorObject.AddComponent<Loader>().scene = "Menu";

            Transform canvas = make("Canvas").AddComponent<Canvas>().transform;
            make("Shop", canvas, false);
            Transform stats = make("Stats", canvas).transform;
            foreach (string stat in new[] { "Name", "Pow", "FireRate", "ClipSize" }) text("Value", make(stat, stats).transform, "");
            text("ammo", canvas, "");
            text("funds", canvas, "");
            text("Relief", canvas, "", false);
            text("WaveComplete", canvas, "Wave Complete", false);
            text("WaveCounter", canvas, "");
            text("EnemyCounter", canvas, "");
            Transform pause = make("PauseMenu", canvas, false).transform;
            button("Resume", pause, () => director.pauseButtons(0));
            button("Leave", pause, () => director.pauseButtons(1));
            text("GameOver", canvas, "Game Over", false).gameObject.AddComponent<Animator>();
            Transform health = make("HealthBar", canvas).transform;
            // Three children, as many as a player's starting health.
            for (int i = 1; i <= 3; i++) make(i.ToString(), health);
            Transform grenades = make("GrenadeBar", canvas).transform;
            for (int i = 1; i <= 4; i++) make(i.ToString(), grenades);

            Transform models = make("Models", make("UIGuns").transform).transform;
            // These use the same names as the player's Guns children.
            foreach (string type in new[] { "pistol", "sniper", "rifle", "shotgun" }) make(type, models);

            make("Store").AddComponent<Store>();
            make("EventSystem").AddComponent<EventSystem>();
            body("Decor", new Vector3(0, 0, -6), true).AddComponent<Decor>().gameObject.tag = "Decoration";
            body("Crate", new Vector3(0, 0, 6), false);
            // The barrel has a collider but no rigidbody, so show lists it with no kinematic or
            // moving mark.
            GameObject barrel = make("Barrel");
            barrel.transform.position = new Vector3(6, 0, 0);
            barrel.AddComponent<Collider>();
            barrel.AddComponent<Explosive>();
        });
    }
}
