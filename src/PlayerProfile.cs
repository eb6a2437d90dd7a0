/*
 * Holds the signed-in player's data in static members shared across all scenes. Most setters cache
 * the value in a private field and also write it through PlayerPrefsManager. AvatarIndex, GuestId,
 * GuestAccountPassword and AnyGuestAccountFound keep no field and read or write PlayerPrefsManager
 * on every access.
 */
using UnityEngine;

public class PlayerProfile{
    private static int coins;

    private static int bestWonAmount = 0;
    private static int handPlayed = 0;
    private static int handWon = 0;
    private static int exp = 0;
    public static int coinsChange = 0;
    private static string nickName;
    private static bool rewardRecieved = false;
    public static int userId = -1;
    public static string privateRoomId = string.Empty;
    public static string reward = string.Empty;
    public static Texture2D profileTexture2D;//Texture for profile Image

    private static string bestHand = string.Empty;

    /// <summary>
    /// Facebook users get their Facebook user id with "fb" in front of it; guests get the stored
    /// guest id.
    /// </summary>
    public static string UniqueId{get{return FB.IsLoggedIn ? "fb"+FB.UserId:GuestId;}}

    #region Getter/Setter
    //Player information
    public static int Coins{get{return coins;} set{coins = value; PlayerPrefsManager.SetCoins(value);}}
    public static string BestHand{get{return bestHand;} set{bestHand = value; PlayerPrefsManager.SetBestHand(value);}}
    public static int BestWonAmount{get{return bestWonAmount;} set{bestWonAmount = value; PlayerPrefsManager.SetBestWonAmount(value);}}
    public static int HandPlayed{get{return handPlayed;} set{handPlayed = value; PlayerPrefsManager.SetHandPlayed(value);}}
    public static int HandWon{get{return handWon;} set{handWon = value; PlayerPrefsManager.SetHandWon(value);}}
    public static int Exp{get{return exp;} set{exp = value; PlayerPrefsManager.SetExp(value);}}
    /// <summary>
    /// Counts right shifts of exp+2 until it reaches zero, which gives floor(log2(exp+2)): exp 0
    /// gives level 1, exp 5 (n 7) gives level 2, and exp 6 (n 8) gives level 3.
    /// </summary>
    public static int Level{get{int n = exp+2, level = 0; while((n >>= 1) > 0) level++; return level;}}
    public static bool IsGuest{get{return !FB.IsLoggedIn;}}
    public static bool AnyGuestAccountFound{get{return PlayerPrefsManager.GetGuestLogin();} set{PlayerPrefsManager.SetGuestLogin(value);}}
    public static string GuestId{get{return PlayerPrefsManager.GetGuestId();} set{PlayerPrefsManager.SetGuestId(value);}}
    public static string Nickname{get{return nickName;} set{nickName = value; PlayerPrefsManager.SetNickname(value);}}
    public static int AvatarIndex{get{return PlayerPrefsManager.GetAvatarIndex();} set{PlayerPrefsManager.SetAvatarIndex(value);}}
    public static string GuestAccountPassword{get{return PlayerPrefsManager.GetGuestPassword();} set{PlayerPrefsManager.SetGuestPassword(value);}}
    /// <summary>
    /// Unlike the other cached values, this flag is not written to PlayerPrefsManager, so it starts
    /// as false each time the app runs.
    /// </summary>
    public static bool RewardRecieved{get{return rewardRecieved;} set{rewardRecieved = value;}}
    #endregion
}
