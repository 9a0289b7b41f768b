/*
 * Builds a player name from a fixed prefix plus three random digits.
 */
using UnityEngine;
using Steamworks;
using Mirror;

public static class SteamScript
{
    public static string GetName()
    {
        bool rep = SteamManager.Initialized;
        // Integer Random.Range excludes its maximum, so each digit is 0–8, giving names like
        // testName047.
        string chars = ""+UnityEngine.Random.Range(0,9)+ UnityEngine.Random.Range(0, 9)+ UnityEngine.Random.Range(0, 9);
        return "testName" + chars;
    }
}
