/*
 * Stores integer settings as one JSON object kept under the "Game Settings" PlayerPrefs key,
 * encoded with a randomized two-character-per-character substitution. GetInt reads through a
 * cached parse. A missing field is looked up in a per-key legacy entry encoded with a smaller
 * alphabet and three passes, then written into the JSON through SetInt, which deletes the legacy
 * entry. LockKey and UnlockKey work on whichever alphabet array_keys_current points at, so callers
 * must select it first.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyPlayerPrefs : MonoBehaviour {

    static string keys_old = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_ :";
    static List<string> array_keys_old = new List<string>();

    /// <summary>
    /// The new alphabet has 75 characters and the old one has 65. Encoding and decoding wrap modulo
    /// the selected count.
    /// </summary>
    static string keys_new = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_ :{}\"/,;.#+-";
    static List<string> array_keys_new = new List<string>();

    static List<string> array_keys_current = new List<string>();

    static JSONObject game_settings = null;

    static bool isStarted = false;
    static void Ini()
    {
        if (isStarted)
        {
            return;
        }

        isStarted = true;
        for (int i = 0; i < keys_old.Length; i++)
        {
            array_keys_old.Add("" + keys_old.ToCharArray()[i]);
        }
        for (int i = 0; i < keys_new.Length; i++)
        {
            array_keys_new.Add("" + keys_new.ToCharArray()[i]);
        }

        // This assigns the same list instance rather than a copy.
        array_keys_current = array_keys_new;
    }

	static int lock_times = 3;

    public static void SetInt(string key_, int value)
    {
        Ini();
        // Clearing the cache makes the next GetInt re-read and decode the stored string.
        game_settings = null;
        PlayerPrefs.DeleteKey("key_string_" + key_);
        array_keys_current = array_keys_new;
        string get = PlayerPrefs.GetString("Game Settings");
        get = UnlockKey( get , 1 );
        JSONObject json = new JSONObject(get, -2, false, false);
        if (json.HasField(key_))
        {
            json.SetField(key_, value);
        }
        else
        {
            json.AddField(key_, value);
        }
        get = json.print(false);
        get = LockKey(get, 1);
        PlayerPrefs.SetString("Game Settings", get);
    }



	public static int GetInt(string key_)
	{
        Ini();
        array_keys_current = array_keys_new;
        if (game_settings == null)
        {
            string get = PlayerPrefs.GetString("Game Settings");
            get = UnlockKey(get, 1);
            game_settings = new JSONObject(get, -2, false, false);
        }
        if (game_settings.HasField(key_))
        {

            int value_i = 0;
            // If parsing fails, value_i is left at 0, and 0 is returned.
            if (!int.TryParse(game_settings.GetField(key_).ToString(), out value_i))
            {
                print(" ### ///////////////  " + game_settings.GetField(key_).ToString());
            }

            PlayerPrefs.DeleteKey("key_string_" + key_);
            return value_i;
        }

        // Legacy path: the old alphabet must be selected before UnlockKey is called.
        array_keys_current = array_keys_old;
		string key_wa = PlayerPrefs.GetString( "key_string_" + key_ );
        string print_wa = key_wa;
		if ( key_wa == string.Empty )
		{
			// A missing legacy entry yields 0, which SetInt then stores as a real field.
			key_wa = "0";
		}
		else
		{
			key_wa = UnlockKey( key_wa , lock_times);
			// The decoded legacy text contains the key name, which is stripped to leave the
			// number.
			key_wa = key_wa.Replace(key_,string.Empty);
		}
        int value_wa = 0;
        if (!int.TryParse(key_wa, out value_wa))
        {
            print(print_wa + "  ///////////////  " + key_wa);
        }

        SetInt(key_, value_wa);

        return value_wa;
	}
  






	/// <summary>
	/// Each character becomes a random shift character followed by the character shifted by that
	/// amount. The shift is 1..19, since Random.Range's integer upper bound is exclusive. For
	/// example, 'a' (index 10) with shift 5 gives "5f". Every extra pass doubles the length, so
	/// three passes turn each character into eight.
	/// </summary>
	public static string LockKey( string value, int times)
	{
        Ini();
        char[] cha = value.ToCharArray();
		string new_memo = string.Empty;
		for ( int i = 0 ; i < cha.Length ; i++ )
		{
            int index = array_keys_current.IndexOf("" + cha[i]);
            int rander = Random.Range(1, 20);
            index += rander;
            if (index >= array_keys_current.Count)
            {
                // This wraps past the end. For example, '-' (index 74) with shift 3 gives 77-75 =
                // 2, so the output is "32".
                index -= array_keys_current.Count;
            }
            new_memo += array_keys_current[rander] + array_keys_current[index];
        }

		times--;
		if ( times > 0 )
		{
			return LockKey(new_memo, times);
		}

		return new_memo;
	}

	public static string UnlockKey( string memo , int times)
	{
        Ini();
        char[] cha = memo.ToCharArray();
		memo = string.Empty;
        // Reads the characters in pairs and undoes the shift. For example, "32" gives 2-3 = -1,
        // which wraps to 74, the character '-'.
        for (int i = 0; i < cha.Length; i += 2)
		{
			string one = string.Empty + cha[i];
			string two = string.Empty + cha[i+1];
			int index_one = array_keys_current.IndexOf(one);
			int index_two = array_keys_current.IndexOf(two);
			int to_place = index_two - index_one;
			if ( to_place < 0 )
			{
				to_place += array_keys_current.Count;
			}
			memo += array_keys_current[to_place];
		}

		times--;
		if ( times > 0 )
		{
			return UnlockKey(memo,times);
		}
		return memo;
	}



}
