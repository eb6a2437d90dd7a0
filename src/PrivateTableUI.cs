/*
 * Joins a private table by the code typed into the input field. On success the connection is
 * stored in Game and listened to until the server sends "RoomData". That reply's speed, seats and
 * tier are saved along with the room id, and after a fade-in the nine-seat scene or the default
 * private room scene is loaded. Failures hide the overlay and show a message chosen by error code.
 */
using System.Collections.Generic;
using PlayerIOClient;
using PokerUI;
using UnityEngine;
using UnityEngine.UI;

public class PrivateTableUI : MonoBehaviour
{
    public GameObject manager;
    public MessageBox messageBox;
    public InputField inputField;
    public Text errorText;
    public FadeEffect fadeEffect;
    public GameObject uiOverlay;

    private string joiningId = string.Empty;

    public void BtnShowPrivateTablePanel()
    {
        GetComponent<PanelDisplay>().Show();
    }

    public void BtnHidePrivateTablePanel()
    {
        GetComponent<PanelDisplay>().Hide();
    }

    public void BtnJoinRoom()
    {
        if (inputField.text.Length > 0)
        {
            uiOverlay.SetActive(true);
            // Saved for the RoomData handler, which later stores it as Game.roomId.
            joiningId = inputField.text;
            RoomManager.JoinRoom(Constants.client, inputField.text, null, OnRoomJoin, OnRoomJoinFailed);
        }
        else
        {
            messageBox.Show("Please enter a valid code.");
        }
    }

    void OnRoomJoin(Connection connection)
    {
        BtnHidePrivateTablePanel();

        Game.gameConnection = connection;
        connection.OnMessage += OnMessageReceived;
    }

    void OnMessageReceived(object sender, Message msg)
    {
        switch (msg.Type)
        {
            case "RoomData":
                // Fields are read by position, all as strings: index 0 is speed, 1 is seats, and 2
                // is tier.
                Dictionary<string, string> rData = new Dictionary<string, string>();

                rData["speed"] = msg.GetString(0);
                rData["seats"] = msg.GetString(1);
                rData["tier"] = msg.GetString(2);

                Game.joinData = rData;
                Game.roomId = joiningId;

                fadeEffect.FadeIn(() =>
                                  {
                    // Detaching before the load stops the stored connection from calling into this
                    // object after the scene changes.
                    Game.gameConnection.OnMessage -= OnMessageReceived;
                    // Only the exact string "9" selects the nine-seat scene; any other seat value
                    // goes to PrivateRoom.
                    if (rData["seats"] == "9")
                    {
                        LevelManager.LoadLevel("PrivateRoom_9");
                    }
                    else
                    {
                        LevelManager.LoadLevel("PrivateRoom");
                    }
                });

                break;
        }
    }

    void OnRoomJoinFailed(PlayerIOError pError)
    {
        Debug.Log(pError.Message);

        uiOverlay.SetActive(false);

        if (pError.ErrorCode == ErrorCode.RoomIsFull)
        {
            messageBox.Show("The room is full!");
        }
        else if (pError.ErrorCode == ErrorCode.UnknownRoom)
        {
            messageBox.Show("Room was not found!");
        }
        else
        {
            messageBox.Show("An unknown error has occurred.");
        }
    }
}
