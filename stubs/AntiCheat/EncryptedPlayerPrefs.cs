// Stand-in for the encrypted player-prefs helper (EncryptedPlayerPrefs) whose keys the game sets.
// This is a plain stand-in written from the game's calls, not that product's code.
// The game only fills in the encryption keys; nothing here encrypts.

public static class EncryptedPlayerPrefs
{
    public static string[] keys;
}
