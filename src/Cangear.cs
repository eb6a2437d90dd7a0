/*
 * Turns an entered coin amount into a stored token record whose object id is shown to the player
 * as a coupon. Awake shows the balance and joins a server room, routing that connection's messages
 * to OnMessageHandler. SaveChanges checks the input and balance, then saves the record; its
 * completion callback only sets objectId and DoneSave. Update polls those fields to subtract the
 * coins and show the result. The connection is closed on destroy, on quit or when the window
 * closes.
 */
using UnityEngine;
using Parse;

public class Cangear : MonoBehaviour
{
    /// <summary>
    /// Parsed in SaveChanges and read again in Update as the amount to subtract, so it must not
    /// change between save and deduction.
    /// </summary>
    private int coin_text;
    /// <summary>
    /// Set by the save callback; Update reads it with objectId to tell a finished save with an id
    /// from one without.
    /// </summary>
    private bool DoneSave=false;

    public UnityEngine.UI.InputField coinsInputField;
    public UnityEngine.UI.Image avatarImage;
    public UnityEngine.UI.Text pointsLabel;
    public PanelDisplay avatarPanel;
    public FadeEffect fadeEffect;
    public PokerUI.MessageBox msgBox;

    private string objectId;
    private PlayerIOClient.Connection connection;
    private int avatarImageIndex;

	private void Awake()
	{
		pointsLabel.text = "Coins " + Constants.CurrencyString(PlayerProfile.Coins);

		// On success the connection is stored and hooked to OnMessageHandler; on error only a
		// message box is shown and connection stays null, which makes SaveChanges return at once.
		RoomManager.CreateJoinRoom(Constants.client, "$service-room$", "UpdateRecordRoom", false, null, null,
		                           (PlayerIOClient.Connection conn) =>
		                           {
			connection = conn;
			connection.OnMessage += OnMessageHandler;
		},
		                           (PlayerIOClient.PlayerIOError playerIOError) =>
		                           {
			msgBox.Show("Can't connect to server.", null, PokerUI.MessageBoxType.NONE, true);
		});
	}

	private void Start()
	{
		fadeEffect.FadeOut(null, 1f);
	}

    private void OnDestroy()
    {
        if(connection != null && connection.Connected)
        {
            connection.Disconnect();
        }
    }

    private void OnApplicationQuit()
    {
        if (connection != null && connection.Connected)
        {
            connection.Disconnect();
        }
    }

    private void OnMessageHandler(object sender, PlayerIOClient.Message msg)
    {
        Debug.Log(msg);
        switch (msg.Type)
        {
            // A Success message carries the nickname at index 0 and an avatar index at 1; the
            // avatar texture is replaced only when FB.IsLoggedIn is false.
            case "Success":
                PlayerProfile.Nickname = msg.GetString(0);
                if (!FB.IsLoggedIn)
                {
                    PlayerProfile.profileTexture2D = AvatarManager.GetAvatarTexture(msg.GetInt(1));
                }

                msgBox.Show("Changes Saved.", null, PokerUI.MessageBoxType.NONE, true);
                break;

            case "Failed":
                Debug.Log("Failed");
                msgBox.Show("Network error.\nTry again later.", null, PokerUI.MessageBoxType.NONE, true);
                break;
        }
    }

    public void OpenProfilePicPanel()
    {
        if (PlayerProfile.IsGuest)
        {
            avatarPanel.Show();
        }
    }

    public void SetAvatar(Texture2D avatarPicture)
    {
        avatarImage.sprite = AvatarManager.GetMaskedSprite(avatarPicture);
        avatarImageIndex = AvatarManager.GetAvatarIndex(avatarPicture);
    }

    void BtnBack()
    {
        CloseSettingWindow();
    }

    public void BtnRedeen()
    {
    }

    public void CloseSettingWindow()
    {
        if (connection != null && connection.Connected)
        {
            connection.Disconnect();
        }

        fadeEffect.FadeIn(() =>
        {
            LevelManager.LoadLevel("MainMenu");
        }, null, 0.8f);
    }

    public void Logout()
    {
        if (!PlayerProfile.IsGuest)
            FB.Logout();
        
        fadeEffect.FadeIn(() =>
        {
            LevelManager.LoadLevel("Authentication");
        }, null, 0.8f);
    }

    public void SaveChanges()
    {
        // No connection, empty text, a non-number or a value of zero or less all return silently:
        // "abc" or "-5" does nothing, while "500" goes on to the balance check.
        if (connection == null)
            return;
        if (coinsInputField.text == string.Empty)
            return;
        if (!int.TryParse(coinsInputField.text, out coin_text) || coin_text <= 0)
            return;
        // The balance is only compared here; with 1,000 coins an entry of 1,000 passes and 1,001
        // shows the insufficient message.
        if (PlayerProfile.Coins >= coin_text)
        {
            int points = coin_text;
            ParseObject gameScore = new ParseObject("App_tokens");
            gameScore["points"] = coin_text;
            gameScore["app_user"] = PlayerProfile.UniqueId;
            gameScore["Nickname"] = PlayerProfile.Nickname;
            gameScore["avaliable"] = true;
            // ContinueWith may run off Unity's main thread, so this callback only sets fields and
            // leaves the UI work to Update. It also runs when the save fails, leaving objectId
            // null.
            gameScore.SaveAsync().ContinueWith(t =>
            {
                coin_text = points;
                objectId = gameScore.ObjectId;
                DoneSave = true;
            });
        }
        else
        {
            msgBox.Show("Insufficient money!", null, PokerUI.MessageBoxType.NONE, true);
        }
    }

    /// <summary>
    /// With an id, this deducts coin_text, refreshes the label, shows the coupon and clears the
    /// input; without one it shows a network error. Both paths clear DoneSave so each save is
    /// handled once.
    /// </summary>
    private void Update()
    {
        if (objectId != null && DoneSave)
        {
            PlayerProfile.Coins -= coin_text;
            string msg = "Valid for " + coin_text  + ".\nCupon: " + objectId + "\nKeep it save";
            pointsLabel.text ="Coins " + Constants.CurrencyString(PlayerProfile.Coins);
            msgBox.Show(msg, null, PokerUI.MessageBoxType.NONE, true);
            objectId = null;
            DoneSave = false;
            coinsInputField.text = string.Empty;
        }
        else if (DoneSave && objectId == null)
        {
            DoneSave = false;
            msgBox.Show("Network error.\nTry again later.", null, PokerUI.MessageBoxType.NONE, true);
        }
    }
}
