// Stand-in for the anti-cheat kit's protected player prefs (CodeStage.AntiCheat.PlayerPrefsObscured).
// This is a plain stand-in written from the game's calls, not that product's code.
// Values are stored unencrypted in UnityEngine.PlayerPrefs, under keys of their own ("obscured."
// before the name), so a plain PlayerPrefs key with the same name is a different value.

using UnityEngine;

namespace CodeStage.AntiCheat
{
    public static class PlayerPrefsObscured
    {
        private static string StoredKey(string key)
        {
            return "obscured." + key;
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(StoredKey(key));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(StoredKey(key), defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(StoredKey(key), value);
        }

        public static float GetFloat(string key, float defaultValue = 0.0f)
        {
            return PlayerPrefs.GetFloat(StoredKey(key), defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(StoredKey(key), value);
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(StoredKey(key));
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
