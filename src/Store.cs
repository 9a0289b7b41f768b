/*
 * Runs an in-game shop where the local player spends the Director's funds on health, bombs, ammo
 * or one of three randomly generated guns. Weapons holds the generated guns. initShop adds the
 * three current guns to stock, rebuilds one button per stock entry with that entry's index wired
 * to Purchase, and leaves the panel hidden. Purchase checks funds against the price at that index,
 * applies the item, charges the Director, swaps a bought gun for a fresh one in both Weapons.guns
 * and stock, then rebuilds and reopens the panel. closeShop removes the gun entries so the next
 * initShop can add the current guns again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirror;
using UnityEngine.EventSystems;
using System;
public class Store : NetworkBehaviour
{
    /// <summary>
    /// Identity of the local player found in Start. Every button passes it to Purchase, and Shop
    /// reads its Player to check the health and bomb caps.
    /// </summary>
    NetworkIdentity nid;
    public bool activate;
    /// <summary>
    /// The Shop panel under the canvas, looked up by initShop. Shop uses it, so initShop must run
    /// first.
    /// </summary>
    static GameObject shop;
    /// <summary>
    /// Entries are addressed by position through ElementAt. The fixed items sit at indices 0 to 2,
    /// and guns sit at 3 to 5 once initShop adds them. Each gun key ends in its slot digit.
    /// </summary>
    public Dictionary<string, float> stock = new Dictionary<string, float>() { { "Health", 2000 }, { "Bombs", 1000 }, { "Ammo", 500 } };
    void Start()
    {
        // The Player flagged as local is the one this client controls.
        foreach (Player p in FindObjectsOfType<Player>())
        {
            if (p.isLocalPlayer)
            {
                nid = p.GetComponent<NetworkIdentity>();
            }
        }
        Debug.Log(nid.name);


    }
    /// <summary>
    /// num is the button's stock index, and nothing happens if funds are below its price. Example:
    /// with funds 1500, Bombs (1000) adds 2 bombs, capped at 4, and leaves 500, while Health (2000)
    /// does nothing.
    /// </summary>
    public void Purchase(int num, NetworkIdentity n)
    {
        var player = n.gameObject.GetComponent<Player>();
        if (FindObjectOfType<Director>().funds >= stock.ElementAt(num).Value) { 
            switch (num)
            {
                case 0:
                    player.health = Mathf.Clamp(player.health + 1, 0, 3);
                    FindObjectOfType<Director>().funds -= stock.ElementAt(num).Value;
                    FindObjectOfType<Director>().healthCheck();
                    break;
                case 1:
                    player.bombs = Mathf.Clamp(player.bombs + 2, 0, 4);
                    FindObjectOfType<Director>().funds -= stock.ElementAt(num).Value;
                    FindObjectOfType<Director>().bombCheck();
                    break;
                case 2:
                    // Adds four magazines to the reserve, so a magazine of 10 adds 40.
                    player.gun.pool += player.gun.mag*4;
                    FindObjectOfType<Director>().funds -= stock.ElementAt(num).Value;
                    break;
                case 3:
                    // Stock indices 3 to 5 map to gun slots 1 to 3. Slot 0 is never sold here.
                    player.gun = Weapons.guns[1];
                    player.clip = player.gun.mag;
                    CmdGunPass(player.gameObject, Weapons.guns[1]);
                    FindObjectOfType<Director>().funds -= stock.ElementAt(num).Value;
                    // The old key must be removed before the slot is replaced, because the key is
                    // built from the current gun's name.
                    stock.Remove(Weapons.guns[1].name + "1");
                    Weapons.guns[1] = Weapons.generate();
                    stock.Add(Weapons.guns[1].name + "1", Weapons.guns[1].cost);
                    break;
                case 4:
                    player.gun = Weapons.guns[2];
                    player.clip = player.gun.mag;
                    CmdGunPass(player.gameObject, Weapons.guns[2]);
                    FindObjectOfType<Director>().funds -= stock.ElementAt(num).Value;
                    stock.Remove(Weapons.guns[2].name + "2");
                    Weapons.guns[2] = Weapons.generate();
                    stock.Add(Weapons.guns[2].name + "2", Weapons.guns[2].cost);
                    break;
                case 5:
                    player.gun = Weapons.guns[3];
                    player.clip = player.gun.mag;
                    CmdGunPass(player.gameObject, Weapons.guns[3]);
                    FindObjectOfType<Director>().funds -= stock.ElementAt(num).Value;
                    stock.Remove(Weapons.guns[3].name + "3");
                    Weapons.guns[3] = Weapons.generate();
                    stock.Add(Weapons.guns[3].name + "3", Weapons.guns[3].cost);
                    break;
            }
            // Every Player, not only the buyer, gets CmdgunSwap after any purchase.
            foreach (Player p in FindObjectsOfType<Player>())
            {
                p.CmdgunSwap();
            }
            // Rebuilding refreshes prices and the new gun entries. initShop hides the panel, so
            // Shop(true) must follow it.
            initShop();
            Shop(true);
        }
    }
    /// <summary>
    /// ignoreAuthority lets a client call this without owning the Store. The server sets the gun
    /// and then forwards it to all clients.
    /// </summary>
    [Command(ignoreAuthority = true)]
    public void CmdGunPass(GameObject player, Gun newGun)
    {
        player.GetComponent<Player>().gun = newGun;
        rpcGunPass(player, newGun);
    }
    [ClientRpc]
    void rpcGunPass(GameObject player, Gun newGun)
    {
        player.GetComponent<Player>().gun = newGun;
        player.GetComponent<Player>().CmdgunSwap();
    }
    public void Shop(bool open)
    {
        shop.SetActive(open);
        if (open)
        {
            EventSystem.current.SetSelectedGameObject(shop.transform.GetChild(1).gameObject);
            foreach (Transform child in shop.transform)
            {
                // Both StoreItem and StoreItemGun names pass this check, so gun buttons are
                // restyled too.
                if (child.name.Contains("StoreItem"))
                {
                    child.GetComponent<Button>().interactable = true;
                    // The caps here match the clamps in Purchase: 3 for health and 4 for bombs.
                    if (child.Find("name").GetComponent<TextMeshProUGUI>().text.Contains("Health"))
                    {
                        if (nid.GetComponent<Player>().health >= 3)
                        {
                            child.GetComponent<Button>().interactable = false;
                        }
                    }
                    else if (child.Find("name").GetComponent<TextMeshProUGUI>().text.Contains("Bombs"))
                    {
                        if (nid.GetComponent<Player>().bombs >= 4)
                        {
                            child.GetComponent<Button>().interactable = false;
                        }
                    }
                    // The price is read back from the label that initShop filled from the stock
                    // value. An unaffordable price turns red, but the button stays clickable and
                    // Purchase does the real funds check.
                    if (int.Parse(child.transform.Find("price").GetComponent<TextMeshProUGUI>().text) > FindObjectOfType<Director>().funds)
                    {
                        child.transform.Find("price").GetComponent<TextMeshProUGUI>().color = Color.red;
                    }
                    else
                    {
                        child.transform.Find("price").GetComponent<TextMeshProUGUI>().color = Color.green;
                    }
                }
            }

        }
        // Flips on every call, whether opening or closing.
        activate = !activate;
    }

    public void initShop()
    {
        // A count of 3 means only the fixed items are present. The guns are then added as indices
        // 3 to 5, with suffixes matching their slots.
        if(stock.Count == 3)
        {
            stock.Add(Weapons.guns[1].name+"1", Weapons.guns[1].cost);
            stock.Add(Weapons.guns[2].name+"2", Weapons.guns[2].cost);
            stock.Add(Weapons.guns[3].name+"3", Weapons.guns[3].cost);
        }
        // Layout example with 6 entries: the first row sits at y 100 with x at -180, 0 and 180. At
        // i = 3, y becomes 100 × 0.5 − 100 = −50 and the column resets, so the guns form the
        // second row.
        float x = -180;
        float y = 100;
        int i = 0;
        int ix = 0;
        shop = FindObjectOfType<Canvas>().transform.Find("Shop").gameObject;
        if (shop.transform.childCount > 0)
        {
            foreach (Transform item in shop.transform)
            {
                Destroy(item.gameObject);
            }
            // Destroy waits for the end of the frame; detached, the old items are not taken for the new.
            shop.transform.DetachChildren();
        }
        foreach (KeyValuePair<string, float> e in stock)
        {
            // Copied on each iteration so that every listener captures its own index rather than
            // the final value of i.
            int key = i;
            if (i == stock.Count / 2)
            {
                y *= 0.5f;
                y -= 100;
                ix = 0;
            }
            GameObject button;
            // Entries past index 2 are guns, and entry i shows the stats of slot i−2.
            if (i > 2)
            {
                button = Instantiate(Resources.Load<GameObject>("Prefabs/StoreItemGun"), Vector3.zero, Quaternion.identity, shop.transform);
                button.name = "StoreItemGun" + i;
                // Drops the trailing slot digit for display.
                button.transform.Find("name").GetComponent<TextMeshProUGUI>().text = e.Key.Substring(0, e.Key.Length-1);
                TextMeshProUGUI damageText = button.transform.Find("power").GetComponent<TextMeshProUGUI>();
                // Appends the value to the label text the prefab already holds.
                damageText.text += Weapons.guns[i-2].damage;
                TextMeshProUGUI fireratetext = button.transform.Find("firerate").GetComponent<TextMeshProUGUI>();
                fireratetext.text += Weapons.guns[i-2].fireRate;
                TextMeshProUGUI magtext = button.transform.Find("magazine").GetComponent<TextMeshProUGUI>();
                magtext.text += Weapons.guns[i-2].mag;
            }
            else {
                button = Instantiate(Resources.Load<GameObject>("Prefabs/StoreItem"), Vector3.zero, Quaternion.identity, shop.transform);
                button.name = "StoreItem" + i;
                button.transform.Find("name").GetComponent<TextMeshProUGUI>().text = e.Key;
            }
            RectTransform rt = button.GetComponent<RectTransform>();
            //x value for start is -180, then 180 between items
            rt.anchoredPosition = new Vector2(x+180*ix,y);
            button.GetComponent<Button>().onClick.AddListener(() =>
            {
                Purchase(key, nid);
            });
            button.transform.Find("price").GetComponent<TextMeshProUGUI>().text = e.Value.ToString();
            i += 1;
            ix += 1;
        }
        activate = false;
        Shop(false);

        // The third child becomes the first selected object for keyboard or controller navigation.
        EventSystem.current.firstSelectedGameObject = shop.transform.GetChild(2).gameObject;
    }

    /// <summary>
    /// Removes the gun entries for slots 1 to 3, leaving the count at 3 so the next initShop adds
    /// the current guns.
    /// </summary>
    public void closeShop()
    {
        for(int i = 1; i < 4; i++)
        {
            stock.Remove(Weapons.guns[i].name + i.ToString());
        }
        // A copy drops the freed slots, so guns added back keep their order for ElementAt.
        stock = new Dictionary<string, float>(stock);
    }
}

public static class Weapons
{

    /// <summary>
    /// Four slots exist, but the shop only offers slots 1 to 3.
    /// </summary>
    public static List<Gun> guns = new List<Gun>() { generate(), generate(), generate(), generate() };

    public static void refresh()
    {
        guns = new List<Gun>() { generate(), generate(), generate(), generate() };
    }
    /// <summary>
    /// The integer overload of Random.Range excludes its upper bound. The magazine is therefore 1
    /// to 39, and damage is 5 × (2 to 19), giving 10 to 95 in steps of 5. Fire rate is between 0.1
    /// and 1, and each flag has about a 30% chance. The name comes from Namer.create before setType
    /// runs.
    /// </summary>
    public static Gun generate()
    {
        string n = "";
        int m = Mathf.RoundToInt(UnityEngine.Random.Range(1, 40));
        float fr = UnityEngine.Random.Range(0.1f, 1f);
        int d = Mathf.RoundToInt(5 * UnityEngine.Random.Range(2, 20));
        bool pen = RChance(0.3f);
        bool spread = RChance(0.3f);
        bool auto = RChance(0.3f);
        Gun gun = new Gun(n, m, fr, 50, d, pen, spread, auto);
        gun.name = Namer.create(gun);
        gun.setType();
        return gun;
    }
    static bool RChance(float threshold)
    {
        // The threshold is clamped to between 0.1 and 1, and the result is true when Random.value
        // is at or below it.
        threshold = Mathf.Clamp(threshold, 0.1f, 1f);
        if (UnityEngine.Random.value <= threshold)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

}
