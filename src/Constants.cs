/*
 * Holds shared names and settings: table names, matching coin-pack item and product ids (with the
 * item ids gathered in _ItemIds), a static client, the game id, and currency formatting fixed to
 * en-US.
 */
using System.Globalization;

public class Constants
{
    public const string PLAYER_TABLE_NAME = "PlayerObjects";
    public const string LEADERBOARD_TABLE_NAME = "Leaderboard";

    public const string _100K_COIN_PACK_ITEM_ID = "coins100k";
    public const string _250K_COIN_PACK_ITEM_ID = "coins250k";
    public const string _500K_COIN_PACK_ITEM_ID = "coins500k";
    public const string _1000k_COIN_PACK_ITEM_ID = "coins1000k";
    public const string _2500k_COIN_PACK_ITEM_ID = "coins2500k";
    public const string _5000k_COIN_PACK_ITEM_ID = "coins5000k";

    public const string _100K_COIN_PACK_PRODUCT_ID = "coins100k";
    public const string _250K_COIN_PACK_PRODUCT_ID = "coins250k";
    public const string _500K_COIN_PACK_PRODUCT_ID = "coins500k";
    public const string _1000k_COIN_PACK_PRODUCT_ID = "coins1000k";
    public const string _2500k_COIN_PACK_PRODUCT_ID = "coins2500k";
    public const string _5000k_COIN_PACK_PRODUCT_ID = "coins5000k";

    /// <summary>
    /// Starts null and is read by Cangear when joining a room, so it must be assigned before that
    /// scene's Awake runs.
    /// </summary>
    public static PlayerIOClient.Client client = null;

    public static string gameId = "YOUR_PLAYERIO_GAME_ID";

    public static string[] _ItemIds = new string[6] { _100K_COIN_PACK_ITEM_ID, _250K_COIN_PACK_ITEM_ID, _500K_COIN_PACK_ITEM_ID, _1000k_COIN_PACK_ITEM_ID ,_2500k_COIN_PACK_ITEM_ID,_5000k_COIN_PACK_ITEM_ID};

    /// <summary>
    /// N0 with en-US gives thousands separators and no decimals whatever the device culture:
    /// 1234567 gives "$1,234,567".
    /// </summary>
    public static string CurrencyString(int currency)
    {
        return "$" + currency.ToString("N0", CultureInfo.CreateSpecificCulture("en-US"));
    }

    public static string CurrencyString(long currency)
    {
        return "$" + currency.ToString("N0", CultureInfo.CreateSpecificCulture("en-US"));
    }

    /// <summary>
    /// The C format adds the dollar sign and two decimals by itself: 1234.5 gives "$1,234.50".
    /// </summary>
    public static string CurrencyString(double currency)
    {
        return currency.ToString("C", CultureInfo.CreateSpecificCulture("en-US"));
    }
}
