/*
 * Base fixture and plain test classes for the game, driven through static Host and Program calls.
 * Each Game-derived test gets a fresh host, its own temporary prefs file and the Menu scene after
 * one frame. run feeds command lines to Program.run, and show captures what the "show" command
 * prints. Dispose resets the host again and deletes that prefs file.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the start program does: the example's scenes, "Menu" loaded, and
// its own player prefs file.
public abstract class Game : IDisposable
{
    protected const float frame = 1 / 60f;

    protected Game()
    {
        Host.reset();
        // A GUID file name keeps each test's saved bindings apart from every other test's.
        Host.prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        start();
    }

    protected static void start()
    {
        Scenes.register();
        Host.load("Menu");
        Host.frame(frame);
    }

    protected static void run(params string[] lines)
    {
        foreach (string line in lines) Program.run(line);
    }

    protected static string show()
    {
        TextWriter console = Console.Out;
        StringWriter screen = new StringWriter();
        // Console output is redirected only around the show command and then restored, so the
        // returned text holds just that command's output.
        Console.SetOut(screen);
        run("show");
        Console.SetOut(console);
        return screen.ToString();
    }

    protected static T find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
    protected static T[] all<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

    public void Dispose()
    {
        Host.reset();
        File.Delete(Host.prefs);
    }
}

public class GunTests
{
    [Fact]
    public void GeneratedGunsHaveStatsInRangeAndATypedName()
    {
        for (int i = 0; i < 200; i++)
        {
            Gun g = Weapons.generate();
            Assert.InRange(g.mag, 1, 39);
            Assert.InRange(g.fireRate, 0.1f, 1f);
            Assert.InRange(g.damage, 10, 95);
            Assert.EndsWith(g.type, g.name);
            Assert.Contains(g.type, new[] { "pistol", "sniper", "rifle", "shotgun" });
            // Cost and pool follow from the other stats: damage 50 and mag 12 give cost 620 and
            // pool 48.
            Assert.Equal((g.damage + g.mag) * 10, g.cost);
            Assert.Equal(g.mag * 4, g.pool);
        }
    }

    [Fact]
    public void NamerPicksTypesFromFeaturesAndPrefixesFromStats()
    {
        var plain = Enumerable.Range(0, 200).Select(_ => Namer.create(new Gun("", 12, 0.5f, 50, 55, false, false, false))).Distinct();
        // Subset here means every plain name over 200 draws is either pistol or fat pistol.
        Assert.Subset(new[] { "pistol", "fat pistol" }.ToHashSet(), plain.ToHashSet());
        var featured = Enumerable.Range(0, 400).Select(_ => Namer.create(new Gun("", 12, 0.5f, 50, 55, true, true, true)).Split(' ').Last()).Distinct();
        // With all three flags set, the last words over 400 draws must include each of the four
        // types and no other word.
        Assert.Equal(new[] { "pistol", "rifle", "shotgun", "sniper" }, featured.OrderBy(t => t));
    }
}

public class KeyBindingTests : Game
{
    [Fact]
    public void SavedBindingLoadsBackAndDefaultsFillTheRest()
    {
        KeyBindings.load();
        Assert.Equal(new[] { KeyCode.Mouse0, KeyCode.R, KeyCode.G, KeyCode.B, KeyCode.Escape },
            new[] { "shoot", "reload", "grenade", "shop", "pause" }.Select(a => KeyBindings.kb[a]));
        KeyBindings.kb["reload"] = KeyCode.T;
        KeyBindings.save();
        // Overwriting with Q in memory proves the next load reads the saved T back rather than
        // keeping the current value.
        KeyBindings.kb["reload"] = KeyCode.Q;
        KeyBindings.load();
        Assert.Equal(KeyCode.T, KeyBindings.kb["reload"]);
        Assert.Equal(KeyCode.Mouse0, KeyBindings.kb["shoot"]);
    }
}
