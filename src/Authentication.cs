/*
 * Start chooses a path from the stored guest flag: the saved id and password go to
 * PlayerIO.Authenticate, or the SignUp panel stays open for a new guest. A login that succeeds
 * keeps the client in Constants.client, reads the user's database record into PlayerProfile and
 * loads MainMenu. A newly registered guest instead joins the UpdateRecordRoom service room, sends
 * UpdateRecord and waits for a Success or Failed reply. Each failure path shown here ends in
 * ShowLoginFailed, which reopens the sign-up panel.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayerIOClient;
using PokerUI;

/// <summary>
/// Authentication level: a stored guest account logs straight in; otherwise the SignUp panel
/// registers a new guest, whose nickname and avatar are then sent to the server.
/// </summary>
public class Authentication : MonoBehaviour
{
    public static bool IsTest = false;

    public SignUp signUpPanel;
    public MessageBox msgBox;

    /// <summary>
    /// Null until OnRecordRoomJoined sets it; it is kept so OnDestroy can still disconnect the room
    /// if the level is left while it is open.
    /// </summary>
    private Connection connection = null;

    void Start()
    {
        if (PlayerProfile.AnyGuestAccountFound)
        {
            signUpPanel.gameObject.SetActive(false);
            // WAIT shows no button, so this text stays up until a later Show replaces it, such as
            // the failure message from ShowLoginFailed.
            msgBox.Show(TextConstants.AUTH_LOGGING_IN, null, MessageBoxType.WAIT);

            Dictionary<string, string> authParams = new Dictionary<string, string>();
            authParams.Add("username", PlayerProfile.GuestId);
            authParams.Add("password", PlayerProfile.GuestAccountPassword);
            // Both callbacks arrive later; after OnLoginSuccess there is still a database read to
            // wait for before MainMenu loads.
            PlayerIO.Authenticate(Constants.gameId, "public", authParams, null, OnLoginSuccess, OnLoginFail);
        }
        else
        {
            signUpPanel.gameObject.SetActive(true);
        }
    }

    void OnDestroy()
    {
        if (connection != null && connection.Connected)
        {
            connection.Disconnect();
        }
    }

    private void OnLoginSuccess(Client client)
    {
        Constants.client = client;

        DatabaseManager.GetUserDetails(client, client.ConnectUserId, delegate (DatabaseObject result)
        {
            // A missing user record counts as a failed login, although Constants.client has
            // already been set.
            if (result == null)
            {
                ShowLoginFailed();
                return;
            }
            PlayerProfile.Nickname = result.GetString("nickname");
            PlayerProfile.AvatarIndex = result.GetInt("avatar");
            PlayerProfile.profileTexture2D = AvatarManager.GetAvatarTexture(PlayerProfile.AvatarIndex);
            LevelManager.LoadLevel("MainMenu");
        });
    }

    private void OnLoginFail(PlayerIOError error)
    {
        Debug.Log("Login failed: " + error.Message);
        ShowLoginFailed();
    }

    private void ShowLoginFailed()
    {
        msgBox.Show(TextConstants.AUTH_LOGIN_FAILED);
        signUpPanel.gameObject.SetActive(true);
    }

    #region BUTTON CALLBACKS
    // Sent by SignUp once it has stored the nickname and avatar in PlayerProfile.
    private void BtnRegisterNewGuest()
    {
        msgBox.Show(TextConstants.AUTH_LOGGING_IN, null, MessageBoxType.WAIT);
        GuestRegistration.RegisterNewGuest(delegate (bool success)
        {
            if (!success)
            {
                ShowLoginFailed();
                return;
            }
            // The room is joined with Constants.client, which RegisterNewGuest must have set.
            // Because the room id is fixed, CreateJoinRoom joins the existing room instead of
            // making a new one each time.
            RoomManager.CreateJoinRoom(Constants.client, "$service-room$", "UpdateRecordRoom", false, null, null,
                                       OnRecordRoomJoined, OnLoginFail);
        });
    }

    private void BtnBack()
    {
        msgBox.Show(TextConstants.AUTH_QUIT_CONFIRM, delegate (MessageBoxResult res)
        {
            if (res == MessageBoxResult.YES)
                Application.Quit();
        }, MessageBoxType.YESNO);
    }
    #endregion

    private void OnRecordRoomJoined(Connection conn)
    {
        connection = conn;
        connection.OnMessage += OnMessageHandler;
        // The Success reply gives back a nickname at index 0 and an avatar index at index 1.
        connection.Send("UpdateRecord", PlayerProfile.UniqueId, PlayerProfile.Nickname, PlayerProfile.AvatarIndex);
    }

    private void OnMessageHandler(object sender, Message msg)
    {
        Debug.Log(msg);
        switch (msg.Type)
        {
            case "Success":
                // The nickname from the server replaces the one chosen at sign-up. The returned
                // avatar index only picks the texture; PlayerProfile.AvatarIndex keeps its earlier
                // value.
                PlayerProfile.Nickname = msg.GetString(0);
                PlayerProfile.profileTexture2D = AvatarManager.GetAvatarTexture(msg.GetInt(1));
                connection.Disconnect();
                LevelManager.LoadLevel("MainMenu");
                break;
            case "Failed":
                connection.Disconnect();
                ShowLoginFailed();
                break;
        }
    }
}
