/*
 * Each value is stored under its own PlayerPrefs key. Booleans are written as 1 or 0 and read back
 * as true only for 1, so any other stored number reads as off. This class reads back only the
 * three settings, the guest login, id and password, and the avatar index. Nickname, coins and the
 * statistics are only written through here.
 */
using UnityEngine;

/// <summary>
/// Stored settings and profile values over PlayerPrefs; music, vibration and notification are on
/// until turned off, and the avatar index is -1 until one is chosen.
/// </summary>
public class PlayerPrefsManager
{
    const string MUSIC = "Music";
    const string VIBRATION = "Vibration";
    const string NOTIFICATION = "Notification";
    const string GUEST_LOGIN = "GuestLogin";
    const string GUEST_ID = "GuestId";
    const string GUEST_PASSWORD = "GuestPassword";
    const string NICKNAME = "Nickname";
    const string AVATAR_INDEX = "AvatarIndex";
    const string COINS = "Coins";
    const string BEST_HAND = "BestHand";
    const string BEST_WON_AMOUNT = "BestWonAmount";
    const string HAND_PLAYED = "HandPlayed";
    const string HAND_WON = "HandWon";
    const string EXP = "Exp";

    public static bool GetMusicStatus()
    {
        // The default of 1 means a key that was never written reads as on.
        return PlayerPrefs.GetInt(MUSIC, 1) == 1;
    }

    public static void SetMusicStatus(bool status)
    {
        PlayerPrefs.SetInt(MUSIC, status ? 1 : 0);
    }

    public static bool GetVibrationStatus()
    {
        return PlayerPrefs.GetInt(VIBRATION, 1) == 1;
    }

    public static void SetVibrationStatus(bool status)
    {
        PlayerPrefs.SetInt(VIBRATION, status ? 1 : 0);
    }

    public static bool GetNotificationStatus()
    {
        return PlayerPrefs.GetInt(NOTIFICATION, 1) == 1;
    }

    public static void SetNotificationStatus(bool status)
    {
        PlayerPrefs.SetInt(NOTIFICATION, status ? 1 : 0);
    }

    public static bool GetGuestLogin()
    {
        // Defaults to 0, unlike the three settings, so a fresh install reports no guest account.
        return PlayerPrefs.GetInt(GUEST_LOGIN, 0) == 1;
    }

    public static void SetGuestLogin(bool found)
    {
        PlayerPrefs.SetInt(GUEST_LOGIN, found ? 1 : 0);
    }

    public static string GetGuestId()
    {
        // Gives an empty string when nothing is stored. The id, the password and the GuestLogin
        // flag are separate keys, and nothing here keeps them in step.
        return PlayerPrefs.GetString(GUEST_ID, string.Empty);
    }

    public static void SetGuestId(string id)
    {
        PlayerPrefs.SetString(GUEST_ID, id);
    }

    public static string GetGuestPassword()
    {
        return PlayerPrefs.GetString(GUEST_PASSWORD, string.Empty);
    }

    public static void SetGuestPassword(string password)
    {
        PlayerPrefs.SetString(GUEST_PASSWORD, password);
    }

    public static int GetAvatarIndex()
    {
        // -1 means no avatar has been chosen. AvatarManager.GetAvatarIndex also gives -1 for a
        // texture that is not built in.
        return PlayerPrefs.GetInt(AVATAR_INDEX, -1);
    }

    public static void SetAvatarIndex(int index)
    {
        PlayerPrefs.SetInt(AVATAR_INDEX, index);
    }

    public static void SetNickname(string nickname)
    {
        PlayerPrefs.SetString(NICKNAME, nickname);
    }

    public static void SetCoins(int coins)
    {
        PlayerPrefs.SetInt(COINS, coins);
    }

    /// <summary>
    /// Stored as text in whatever form the caller passes.
    /// </summary>
    public static void SetBestHand(string bestHand)
    {
        PlayerPrefs.SetString(BEST_HAND, bestHand);
    }

    public static void SetBestWonAmount(int amount)
    {
        PlayerPrefs.SetInt(BEST_WON_AMOUNT, amount);
    }

    public static void SetHandPlayed(int count)
    {
        PlayerPrefs.SetInt(HAND_PLAYED, count);
    }

    public static void SetHandWon(int count)
    {
        PlayerPrefs.SetInt(HAND_WON, count);
    }

    public static void SetExp(int exp)
    {
        PlayerPrefs.SetInt(EXP, exp);
    }
}
