/*
 * Plays rounds hosted through NetworkTests.host and checks the wave spawner, enemy refills, HUD
 * text, the shop, bullets, grenades, decor physics, death and the pause menu. round() readies the
 * only room player to start play and caches the Player and Director that the tests then change
 * directly. enemy() and fire() stage shots so that exactly one chosen enemy sits in the line of
 * fire. Each test hosts on its own port, so each server starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

public class RoundTests : Game
{
    Player player;
    Director director;

    /// <summary>
    /// Hosts, readies the lobby's room player, then caches the scene's Player and Director; tests
    /// must call this before using player or director.
    /// </summary>
    void round(int port)
    {
        NetworkTests.host(port);
        run("click RoomPlayer(Clone)/rdy", "");
        player = find<Player>();
        director = find<Director>();
    }

    /// <summary>
    /// Parks every enemy at (100, 0, 100), brings back the first one found there and zeroes its
    /// speed so it stays put. The rest stay far away. With a single enemy, that enemy is the one
    /// returned.
    /// </summary>
    static Enemy enemy(float x, float z)
    {
        foreach (Enemy e in all<Enemy>()) e.transform.position = new Vector3(100, 0, 100);
        Enemy placed = all<Enemy>().First(e => e.transform.position.x == 100);
        placed.transform.position = new Vector3(x, 0, z);
        placed.speed = 0;
        return placed;
    }

    /// <summary>
    /// Equips the given gun with a full clip, presses fire, then waits the given time.
    /// </summary>
    void fire(Gun gun, float seconds = 0.5f)
    {
        player.gun = gun;
        player.clip = gun.mag;
        run("key Mouse0", "wait " + seconds);
    }

    [Fact]
    public void WavesSpawnAroundTheHostUntilTheCutscene()
    {
        round(7801);
        // A wave opens with 6 enemies, each 20 to 24 units from the host's origin on both x and z.
        Assert.Equal(6, all<Enemy>().Length);
        Assert.All(all<Enemy>(), e => { Assert.InRange(Math.Abs(e.transform.position.x), 20, 24); Assert.InRange(Math.Abs(e.transform.position.z), 20, 24); });
        for (int wave = 1; wave <= 4; wave++)
        {
            HashSet<Enemy> came = new HashSet<Enemy>();
            // Each pass places one enemy in front of the player and shoots it. Recording every
            // enemy seen means a wave of 12 shows exactly 12 distinct enemies as killed ones are
            // replaced.
            for (int i = 0; i < 12; i++)
            {
                came.UnionWith(all<Enemy>());
                enemy(0, 3);
                fire(new Gun("plain pistol", 5, 0.1f, 50, 1000, false, false, false), 0.2f);
            }
            Assert.Equal(12, came.Count);
            // The fourth wave ends in the cutscene, so the break between waves is skipped.
            if (wave == 4) break;
            run("");
            Assert.Contains("Canvas/Relief: 30", show());
            Assert.Contains("WaveComplete", show());
            Assert.Empty(all<Enemy>());
            // A 30-second relief period separates waves; waiting 30.1 s lets the next wave begin.
            run("wait 30.1");
            Assert.Contains("Wave: " + (wave + 1) + "/4", show());
        }
        Assert.Contains("cutscene playing", show());
        // The cutscene director must have been played exactly once.
        Assert.Equal(1, Host.plays(find<PlayableDirector>()));
    }

    [Fact]
    public void RefillsComeAroundTheHostUpToTheWaveTotal()
    {
        round(7809);
        // Moving the player to (50, 0, 50) checks that refills spawn around the player's current
        // position rather than the origin.
        player.transform.position = new Vector3(50, 0, 50);
        // Killing 3 of the 6 opening enemies brings in 3 refills, placed in the 20 to 24 band
        // around (50, 50).
        foreach (Enemy e in all<Enemy>().Take(3)) e.rpchurt(e.health, e.transform.position);
        run("", "");
        Assert.All(all<Enemy>().Skip(3), e => { Assert.InRange(Math.Abs(e.transform.position.x - 50), 20, 24); Assert.InRange(Math.Abs(e.transform.position.z - 50), 20, 24); });
        // Killing all 6 present makes 9 kills in all, so only 12 - 9 = 3 enemies remain to spawn,
        // capping the wave at 12.
        foreach (Enemy e in all<Enemy>()) e.rpchurt(e.health, e.transform.position);
        run("", "");
        Assert.Equal(12 - 9, all<Enemy>().Length);
    }

    [Fact]
    public void HudShowsThePlayersState()
    {
        round(7802);
        Enemy e = find<Enemy>();
        // One kill and one point of damage make the HUD show 11 enemies left and a health bar of
        // 2/3.
        e.rpchurt(e.health, e.transform.position);
        player.hurt(1, Vector3.forward);
        run("");
        string hud = show();
        Assert.Contains("Canvas/ammo: " + player.clip + "/" + player.gun.pool, hud);
        Assert.Contains("Canvas/funds: $ 1000", hud);
        Assert.Contains("Canvas/WaveCounter: Wave: 1/4", hud);
        Assert.Contains("Canvas/EnemyCounter: Enemies: 11", hud);
        Assert.Contains("Canvas/Stats/Name/Value: " + player.gun.name, hud);
        Assert.Contains("Canvas/Stats/Pow/Value: " + player.gun.damage, hud);
        Assert.Contains("Canvas/Stats/ClipSize/Value: " + player.gun.mag, hud);
        Assert.Contains("HealthBar 2/3, GrenadeBar 2/4", hud);
        Assert.Contains("UIGuns/Models: " + player.gun.type + "\n", hud);
    }

    [Fact]
    public void ShopSellsAmmoAndGuns()
    {
        round(7803);
        run("key B");
        string shop = show();
        // Item 0 costs 2000, so it is shown red and disabled at the current funds.
        Assert.Contains("Canvas/Shop/StoreItem0/price: 2000 (red)", shop);
        Assert.Contains("disabled: Canvas/Shop/StoreItem0", shop);
        Assert.Contains("Canvas/Shop/StoreItem2/name: Ammo", shop);
        Assert.Contains("Canvas/Shop/StoreItemGun3/name: " + Weapons.guns[1].name, shop);
        int pool = player.gun.pool;
        run("click Canvas/Shop/StoreItem2");
        Assert.Equal(500, director.funds);
        // Buying ammo adds four magazines to the gun's reserve pool.
        Assert.Equal(pool + 4 * player.gun.mag, player.gun.pool);
        director.funds = 5000;
        Gun bought = Weapons.guns[2];
        // Gun slots are offset by two from Weapons.guns, so StoreItemGun4 sells guns[2].
        run("click Canvas/Shop/StoreItemGun4");
        Assert.Same(bought, player.gun);
        Assert.Equal(5000 - bought.cost, director.funds);
        Assert.Contains("Canvas/Shop/StoreItemGun4/name: " + Weapons.guns[2].name, show());
        // The bought instance goes to the player and the shop slot gets a new instance, so later
        // changes to the player's gun do not affect the stock.
        Assert.NotSame(bought, Weapons.guns[2]);
        run("key B");
        Assert.DoesNotContain("Shop", show());
    }

    [Fact]
    public void BulletsHurtPushExplodeAndEnd()
    {
        round(7804);
        Enemy target = enemy(0, 4);
        fire(new Gun("spread shotgun", 5, 0.1f, 50, 30, false, true, false));
        // The shotgun's three hits of 24 each leave the 100-health target at 28.
        Assert.Equal(100 - 3 * 24, target.health, 3);
        fire(new Gun("plain pistol", 5, 0.1f, 50, 30, false, false, false));
        Assert.Equal(1, director.killed);
        Enemy first = enemy(0, 3), second = enemy(0, 5);
        // A piercing shot hits enemies at 3 and 5 units alike, taking each from 100 to 70.
        fire(new Gun("sharp sniper", 5, 0.1f, 50, 30, true, false, false));
        Assert.Equal(70, first.health);
        Assert.Equal(70, second.health);
        // With the enemy parked away, the shot instead pushes the crate forward along +z.
        enemy(100, 100);
        fire(new Gun("plain pistol", 5, 0.1f, 50, 30, true, false, false));
        Assert.True(GameObject.Find("Crate").GetComponent<Rigidbody>().velocity.z > 0);
        Assert.Empty(all<Bullet>());
        player.transform.LookAt(new Vector3(1, 0, 0));
        fire(new Gun("plain pistol", 5, 0.1f, 50, 30, false, false, false));
        Assert.Null(GameObject.Find("Barrel"));
        player.transform.LookAt(new Vector3(-1, 0, 0));
        // Facing -x, the bullet still exists after 2 s but is gone a second later.
        fire(new Gun("plain pistol", 5, 0.1f, 50, 30, false, false, false), 2);
        Assert.Single(all<Bullet>());
        run("wait 1");
        Assert.Empty(all<Bullet>());
        // An empty clip fires nothing, and R refills the clip to the magazine size.
        player.clip = 0;
        run("key Mouse0", "wait 0.2");
        Assert.Empty(all<Bullet>());
        run("key R");
        Assert.Equal(player.gun.mag, player.clip);
    }

    [Fact]
    public void GrenadeExplodesAfterItsFuse()
    {
        round(7805);
        Enemy near = enemy(0, 3);
        // A throw speed of 0 drops the grenade at the player's feet. The blast then kills the
        // enemy 3 units away and takes one health from the player.
        player.throwSpeed = 0;
        run("key G");
        Assert.Contains("GrenadeBar 1/4", show());
        run("wait 2.3");
        Assert.Single(all<Bomb>());
        run("wait 0.3");
        Assert.Empty(all<Bomb>());
        // A destroyed Unity object compares as false, so this checks that the enemy was removed.
        Assert.False(near);
        Assert.Equal(2, player.health);
        // With no grenades left, G throws nothing.
        player.bombs = 0;
        run("key G", "wait 0.1");
        Assert.Empty(all<Bomb>());
    }

    [Fact]
    public void DecorWakesOnlyForWhatIsNotDecoration()
    {
        round(7806);
        Rigidbody decor = GameObject.Find("Decor").GetComponent<Rigidbody>();
        // A moving object tagged Decoration must not wake the decor, which stays kinematic.
        GameObject other = new GameObject("Other") { tag = "Decoration" };
        other.transform.position = new Vector3(0, 0, -8);
        other.AddComponent<Collider>();
        other.AddComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
        run("wait 0.5");
        Assert.True(decor.isKinematic);
        player.transform.LookAt(new Vector3(0, 0, -1));
        run("key G", "wait 1.5");
        Assert.False(decor.isKinematic);
        // Making the decor kinematic again lets the test check that the player walking backward
        // also wakes it.
        decor.isKinematic = true;
        run("axis Vertical -1", "wait 1.2");
        Assert.False(decor.isKinematic);
    }

    [Fact]
    public void DeadPlayersEndTheRound()
    {
        round(7807);
        // Left for 25 seconds, enemies are expected to have killed the player.
        run("wait 25");
        Assert.True(player.health <= 0);
        Assert.Equal(1, director.dead);
        // A dead player's model child is hidden and its collider disabled.
        Assert.False(player.transform.Find("Cube.001").gameObject.activeSelf);
        Assert.False(player.GetComponent<Collider>().enabled);
        string end = show();
        Assert.Contains("Canvas/GameOver trigger: end", end);
        // The GameOver animator must be triggered exactly once.
        Assert.Single(Host.triggers(find<Animator>()));
        Assert.Equal(3, find<Store>().stock.Count);
        // The shop stays usable after death.
        run("key B", "click Canvas/Shop/StoreItem2");
        Assert.Contains("Canvas/Shop/StoreItemGun3/price: " + Weapons.guns[1].cost, show());
    }

    [Fact]
    public void PauseMenuAndTheHostsCutsceneKey()
    {
        round(7808);
        run("key Escape", "");
        Assert.Contains("PauseMenu", show());
        run("click Canvas/PauseMenu/Resume", "");
        Assert.DoesNotContain("PauseMenu", show());
        // P is the host's cutscene key; pressing it starts the cutscene director playing.
        run("key P");
        Assert.Equal(PlayState.Playing, find<PlayableDirector>().state);
    }
}
