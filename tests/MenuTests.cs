/*
 * Menu tests that drive the UI through Program command lines such as click, pick, key, pad and
 * axis. They read results back from the show output or from scene objects, and cover page
 * switching, display settings, key rebinding, gamepad navigation, and entering and leaving a
 * round.
 */
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Game
{
    /// <summary>
    /// Returns the trimmed panels line from the show output; First throws if no such line is
    /// printed.
    /// </summary>
    static string panels() { return show().Split('\n').First(l => l.StartsWith("panels:")).Trim(); }
    static T at<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }

    [Fact]
    public void EachPageShowsAloneAndQuitEnds()
    {
        // Each check compares the whole panels line, so any change in the active page or in the
        // numbers after it fails.
        Assert.Equal("panels: Main 5/5", panels());
        run("click Canvas/Main/Settings");
        Assert.Equal("panels: Settings 4/4", panels());
        run("click Canvas/Settings/back");
        Assert.Equal("panels: Main 5/5", panels());
        run("click Canvas/Main/Multiplayer");
        Assert.Equal("panels: Multi 5/5", panels());
        run("click Canvas/Multi/back", "click Canvas/Main/KeyBindings");
        Assert.Equal("panels: KeyBindings 6/7", panels());
        run("click Canvas/KeyBindings/back", "click Canvas/Main/Quit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void DisplaySettingsSetTheScreen()
    {
        run("click Canvas/Main/Settings");
        TMP_Dropdown res = at<TMP_Dropdown>("Canvas/Settings/Resolution");
        Assert.Equal(Screen.resolutions.Select(r => r.ToString()), res.options.Select(o => o.text));
        Assert.Equal(Screen.currentResolution.ToString(), res.options[res.value].text);
        run("pick Canvas/Settings/Resolution 0");
        Assert.Equal("1280 x 720 @ 60Hz", Screen.currentResolution.ToString());
        bool full = Screen.fullScreen;
        run("click Canvas/Settings/Fullscreen");
        Assert.Equal(!full, Screen.fullScreen);
        // Toggling fullscreen must leave the resolution picked above unchanged.
        Assert.Equal("1280 x 720 @ 60Hz", Screen.currentResolution.ToString());
        foreach (int i in new[] { 0, 1, 2 })
        {
            run("pick Canvas/Settings/Quality " + i);
            // Quality options are offset from levels: picking 0, 1 and 2 must give levels 3, 4 and
            // 5.
            Assert.Equal(3 + i, QualitySettings.GetQualityLevel());
        }
    }

    [Fact]
    public void KeyIsReboundSavedAndEscapeCancels()
    {
        run("click Canvas/Main/KeyBindings");
        Assert.Contains("Canvas/KeyBindings/Shoot/Label: Mouse0", show());
        run("click Canvas/KeyBindings/Reload");
        Assert.Contains("Canvas/KeyBindings/Message: Press a key", show());
        // While a key is awaited the back button is disabled, so the page cannot be left by
        // clicking back mid-rebind.
        Assert.False(at<Button>("Canvas/KeyBindings/back").interactable);
        run("key T");
        string screen = show();
        Assert.Contains("Canvas/KeyBindings/Reload/Label: T", screen);
        Assert.DoesNotContain("Message", screen);
        Assert.DoesNotContain("disabled", screen);
        // Escape cancels the pending rebind, so Shoot keeps Mouse0 instead of being bound to
        // Escape.
        run("click Canvas/KeyBindings/Shoot", "key Escape");
        Assert.Contains("Canvas/KeyBindings/Shoot/Label: Mouse0", show());
        // Restarting without choosing a new prefs path shows that the T binding came back from the
        // saved prefs.
        Host.reset();
        start();
        run("click Canvas/Main/KeyBindings");
        Assert.Contains("Canvas/KeyBindings/Reload/Label: T", show());
    }

    [Fact]
    public void PadStepsTheSelectionOncePerPush()
    {
        // Two frames of holding down step the selection only once; the axis has to return to 0
        // before the next push steps again.
        run("pad Gamepad", "axis Vertical -1", "axis Vertical -1");
        Assert.Equal("Multiplayer", EventSystem.current.currentSelectedGameObject.name);
        run("axis Vertical 0", "axis Vertical -1");
        Assert.Equal("Settings", EventSystem.current.currentSelectedGameObject.name);
        run("axis Vertical 1");
        Assert.Equal("Multiplayer", EventSystem.current.currentSelectedGameObject.name);
    }

    [Fact]
    public void PlayLoadsTheRoundAndLeaveTheMenu()
    {
        run("click Canvas/Main/Play");
        Assert.True(NetworkManager.IsSceneActive("Multiplayer"));
        // The pause menu is activated directly rather than through a key, so that its Leave button
        // can be clicked.
        GameObject.Find("Canvas").transform.Find("PauseMenu").gameObject.SetActive(true);
        run("click Canvas/PauseMenu/Leave");
        Assert.True(NetworkManager.IsSceneActive("Menu"));
        Assert.Equal("panels: Main 5/5", panels());
    }
}
