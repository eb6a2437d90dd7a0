/*
 * Collects the user-facing strings, grouped by screen through their name prefixes. Values that
 * contain {0}, {1} or {2} are format strings filled in by string.Format where they are used, so
 * each placeholder needs a matching argument.
 */
using UnityEngine;

public class TextConstants{
    public const string MESSAGE_UNKNOWN_ERROR = "An unknown error has occurred.";
    public const string GAME_INSUFFICIENT_MONEY = "Insufficient coins!";
    public const string GAME_OUT_OF_MONEY = "You are out of money!";
    public const string GAME_QUIT_CONFIRM = "Are you sure?";
    public const string GAME_PRIVATE_INVITE_MSG = "Join me on Poker Game private table. Room Id: {0}";
    public const string GAME_PRIVATE_INVITE_SUBJECT = "Poker Private Room";
    public const string GAME_WAITING_FOR_PLAYERS = "Waiting for players";
    public const string GAME_NOT_ENOUGH_PLAYERS = "Not enough players to start round!";
    public const string GAME_WAIT_FOR_ROUND = "Wait for next round";
    public const string GAME_STARTING_ROUND = "Starting round...";
    public const string GAME_LEFT_SEAT = "{0} left the seat";
    public const string GAME_COLLECTING_BLINDS = "Collecting blinds.";
    public const string GAME_FOLDED_CARDS = "{0} folded their cards.";
    public const string GAME_TIMED_OUT = "{0} timed out.";
    /// <summary>
    /// Takes three arguments, printed in order with colons between them.
    /// </summary>
    public const string GAME_CHAT_FORMAT = "{0}:{1}:{2}";
    public const string GAME_TOURNEY_WON = "{0} won the tournament!";

    public const string AUTH_LOGGING_IN = "Logging you in...";
    public const string AUTH_LOGIN_FAILED = "Unable to login!";
    public const string AUTH_QUIT_CONFIRM = "Are you sure?";
    /// <summary>
    /// Also shown by Settings when a nickname fails SignUp.IsValidNickName.
    /// </summary>
    public const string AUTH_INVALID_NICKNAME = "Nickname is invalid!";

    public const string MAINMENU_INSUFFICIENT_MONEY_REDEEM = "Insufficient money!";
    /// <summary>
    /// The embedded \n splits the message box text into two lines.
    /// </summary>
    public const string MAINMENU_INSUFFICIENT_MONEY = "Insufficient money!\nBuy more coins?";
    public const string MAINMENU_LINK_LOGGING_IN = "Logging you in...";

    public const string MAINMENU_PRIVATE_FULL = "The room is full!";
    public const string MAINMENU_PRIVATE_NOT_FOUND = "Room was not found!";
    public const string MAINMENU_PRIVATE_INVALID_CODE = "Please enter a valid code.";

    /// <summary>
    /// Contains a line break and takes one argument.
    /// </summary>
    public const string MAINMENU_DAILY_REWARD_EARNED = "Congratulations!\n You Earned {0}";
    /// <summary>
    /// Takes two arguments, placed in order into the sentence.
    /// </summary>
    public const string MAINMENU_GAIN_LOSE_COINS = "You {0} {1} in your last match.";

    public const string STORE_PURCHASE_PROCESSING = "Processing...";
    /// <summary>
    /// Store fills {0} with the coin difference formatted by Constants.CurrencyString.
    /// </summary>
    public const string STORE_PURCHASE_SUCCESSFUL = "{0} Purchased.";
    public const string STORE_PURCHASE_FAILED = "Purchased Failed.";
    public const string STORE_PURCHASE_CANCELLED = "Purchased Cancelled.";
    /// <summary>
    /// Store shows this in the connecting panel when the payment-room join fails.
    /// </summary>
    public const string STORE_FAILED_TO_CONNECT = "Can't Connect to Store! Try again later.";

    /// <summary>
    /// The $ is literal text; only {0} is replaced.
    /// </summary>
    public const string REEDEN_COINS_LABEL = "Coins: ${0}";

    /// <summary>
    /// Settings fills {0} with PlayerProfile.UniqueId, which begins with "fb" for Facebook users.
    /// </summary>
    public const string SETTINGS_ID_LABEL = "Id: {0}";
    public const string SETTINGS_FAILED_TO_CONNECT = "Can't connect to server.";
    public const string SETTINGS_CHANGES_SAVED = "Changes Saved.";
    public const string SETTINGS_CHANGES_FAILED = "Network error.\nTry again later.";
    public const string SETTINGS_NO_CHANGES = "Nothing to update.";
}
