/*
 * Fetches fresh player statistics from a lobby service room and writes them into PlayerProfile.
 * UpdatePlayerData, called by name through SendMessage, starts the login timer and joins the room
 * with the unique ID. On joining it sends "UpdateDetails". The "UpdatedData" reply fills the
 * profile, stops the timer, asks this object's components to redraw, and disconnects.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayerIOClient;

public class Lobby : MonoBehaviour 
{
	public static PlayerIOClient.Connection connection = null;
	/// <summary>
	/// Reset before each refresh, so the coin-change popup waits for the new reply.
	/// </summary>
	public static bool dataUpdated = false;

	private void Start 	()
	{
		SendMessage ("SetPlayerDetails");
	}
	
	private void OnDestroy ()
	{
		if (connection != null && connection.Connected)
		{
			connection.OnMessage -= OnMessageHandler;
			connection.Disconnect ();
		}
	}

	private void UpdatePlayerData ()
	{
		LoginTimer._instance.StartTimer ();
		Dictionary<string, string> joinData = new Dictionary<string, string> ();
		joinData.Add ("uniqueId", PlayerProfile.UniqueId);
		dataUpdated = false;
		RoomManager.CreateJoinRoom (Constants.client, "$service-room$", "LobbyRoom", false, null, joinData
		                            , OnLobbyJoined, OnLobbyJoinFailed);
	}

	private void OnLobbyJoined (Connection conn)
	{
		connection = conn;
		connection.Send ("UpdateDetails");
		connection.OnMessage += OnMessageHandler;
	}

	private void OnLobbyJoinFailed (PlayerIOError playerIOError)
	{
		Debug.Log ("Join Lobby failed: " + playerIOError.Message);
	}
	
	//Listen to message from server
	private void OnMessageHandler (object sender, Message msg)
	{
		if (this == null)
			return;

		Debug.Log (msg);
		switch (msg.Type) 
		{
			case "UpdatedData" :
				dataUpdated = true;
				// Old coins minus new coins: 1000 before and 1200 after gives -200.
				PlayerProfile.coinsChange = PlayerProfile.Coins - msg.GetInt (0);
				PlayerProfile.Coins = msg.GetInt (0);
				PlayerProfile.HandPlayed = msg.GetInt(1);
				PlayerProfile.HandWon = msg.GetInt(2);
				PlayerProfile.BestWonAmount = msg.GetInt(3);
				PlayerProfile.BestHand = msg.GetString(4);
				PlayerProfile.Exp = msg.GetInt(5);
				PlayerProfile.reward = msg.GetString(6);
				PlayerProfile.RewardRecieved = msg.GetBoolean(7);

				// The reward window opens only right after the Authentication scene, and only for
				// a non-empty reward not yet received.
				if(!PlayerProfile.RewardRecieved && LevelManager.PreviousLevelName == "Authentication" 
				   && !string.IsNullOrEmpty(PlayerProfile.reward))
				{
					DailyReward._instance.ToggelRewardWindow();
				}

				LoginTimer._instance.StopTimer ();
				SendMessage ("DisplayTimer");
				SendMessage ("SetPlayerDetails");
				connection.Disconnect ();
				break;
		}
	}
}
