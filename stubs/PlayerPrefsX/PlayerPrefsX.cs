// Replacement for the PlayerPrefsX helper: bools and int arrays kept in PlayerPrefs.
using System;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
        return true;
    }

    public static bool SetIntArray(string key, int[] intArray)
    {
        PlayerPrefs.SetString(key, string.Join(",", intArray));
        return true;
    }

    public static int[] GetIntArray(string key)
    {
        string saved = PlayerPrefs.GetString(key);
        return saved.Length == 0 ? new int[0] : System.Array.ConvertAll(saved.Split(','), int.Parse);
    }

    /// <summary>Deletes one key (the helper's own spelling).</summary>
    public static void DeteleSingleKey(string key) => PlayerPrefs.DeleteKey(key);
}
