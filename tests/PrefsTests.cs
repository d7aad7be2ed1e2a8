/*
 * Checks that MyPlayerPrefs keeps its values as one scrambled JSON under "Game Settings" and moves
 * an older per-key entry into it. The old entry is built by replacing each character with "1" plus
 * the next in the older alphabet, three times; reading Coins imports 5 and deletes the old key.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PrefsTests
{
    [Fact]
    public void ValuesLiveInOneScrambledJsonAndOldEntriesCarryOver()
    {
        Host.Reset();
        MyPlayerPrefs.SetInt("Total Kills", 2);
        // An entry of the older form: "Coins5" scrambled three times with the older alphabet.
        const string old = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_ :";
        string s = "Coins5";
        for (int t = 0; t < 3; t++) s = string.Concat(s.Select(c => "1" + old[(old.IndexOf(c) + 1) % old.Length]));
        PlayerPrefs.SetString("key_string_Coins", s);

        Assert.Equal(5, MyPlayerPrefs.GetInt("Coins"));
        Assert.False(PlayerPrefs.HasKey("key_string_Coins"));
        string stored = PlayerPrefs.GetString("Game Settings");
        Assert.DoesNotContain("Coins", stored);
        Assert.Equal("{\"Total Kills\":2,\"Coins\":5}", MyPlayerPrefs.UnlockKey(stored, 1));
    }
}
