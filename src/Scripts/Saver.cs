/*
 * Static wrappers over PlayerPrefs. Every save is written at once with PlayerPrefs.Save, and bools
 * are stored as the ints 1 or 0.
 */
using UnityEngine;

public class Saver {
    public static void save (string key, int value) {
        PlayerPrefs.SetInt (key, value);
        PlayerPrefs.Save ();
    }

    public static void save (string key, bool value) {
        PlayerPrefs.SetInt (key, (value == true) ? 1 : 0);
        PlayerPrefs.Save ();
    }

    public static void save (string key, string value) {
        PlayerPrefs.SetString (key, value);
        PlayerPrefs.Save ();
    }

    public static int loadInt (string key, int defaultValue) {
        return PlayerPrefs.GetInt (key, defaultValue);
    }

    public static bool loadBool (string key, bool defaultValue = false) {
        if (PlayerPrefs.HasKey (key)) {
            // A stored value counts as true only when it equals 1. The default applies only when
            // the key is missing.
            return PlayerPrefs.GetInt (key) == 1 ? true : false;
        }

        return defaultValue;
    }

    public static string loadString (string key, string defaultValue = "") {
        return PlayerPrefs.GetString (key, defaultValue);
    }
}
