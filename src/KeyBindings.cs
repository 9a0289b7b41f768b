using System;
using System.Collections.Generic;
using UnityEngine;

public static class KeyBindings
{
    public static Dictionary<string, KeyCode> kb = new Dictionary<string, KeyCode>();

    public static void load()
    {
        kb = new Dictionary<string, KeyCode>() { { "shoot", KeyCode.Mouse0 }, { "reload", KeyCode.R }, { "grenade", KeyCode.G }, { "shop", KeyCode.B }, { "pause", KeyCode.Escape } };
        // Defaults are set first, then overridden by saved values. The loop walks a copy of the
        // keys so kb can be written inside it. A saved name that is not a KeyCode throws.
        foreach (string action in new List<string>(kb.Keys))
        {
            if (PlayerPrefs.HasKey(action))
            {
                kb[action] = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(action));
            }
        }
    }

    public static void save()
    {
        foreach (KeyValuePair<string, KeyCode> binding in kb)
        {
            // Values are stored as enum names, the form load parses back.
            PlayerPrefs.SetString(binding.Key, binding.Value.ToString());
        }
    }
}
