/*
 * Links the current guest account to a Facebook login. After Facebook login succeeds, the current
 * client joins an account-link service room with the Facebook ID and waits for a "MergeToken". It
 * then logs that client out, connects through Facebook OAuth, and joins the same room again with
 * the new client. Messages on that second connection either ask for the guest ID and merge token,
 * or announce an existing user; "Success" or the existing-user profile fetch finishes linking,
 * refreshes player data and closes the popup. Both room connections share one message handler that
 * dispatches by message type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Facebook;
using PlayerIOClient;
using Facebook.MiniJSON;

public class LinkAccount : MonoBehaviour 
{
	//***********************************************************************
	public Texture2D defaultProfilePic;
	public FbLoginPanel popUpBox;
	public bool canceled = false;
	public static bool initedFB = false;
	//***********************************************************************

	//****************************Login Variables*****************************
	private string mergeToken = string.Empty;

	/// <summary>
	/// Set on "ExistingUser"; linking an existing user keeps the stored guest credentials.
	/// </summary>
	private bool existingUser = false;
	private Connection loginConnection;
	//**********************************FB LOGIN PROCESSING***************************************

	private Connection mergeRoomConn;
	void FBAuthUser ()
	{
		// Facebook is initialised once; the init callback then either logs in or, if a session
		// already exists, goes straight to fetching the merge token.
		if (!FB.IsInitialized)
			FB.Init (OnFBInitComplete, OnUnityShown, null);
		else
			FB.Login (string.Empty, OnFBLogin);
	}

	void GetMergeToken ()
	{
		Dictionary<string, string> data = new Dictionary<string, string> ();
		// The join data carries the Facebook ID, which both callers only request after confirming
		// FB.IsLoggedIn.
		data.Add("fbId", FB.UserId);
		RoomManager.CreateJoinRoom ( Constants.client, "$service-room$"
		                           , "AccountLinkRoom", false, null, data, OnMergeJoined, OnMergeFailed);
	}

	private void PlayerIOAuthUser()
	{
		// Connects with the Facebook access token; OnAuthSuccess then puts the resulting client in
		// place of the guest client.
		PlayerIO.QuickConnect.FacebookOAuthConnect (Constants.gameId, FB.AccessToken, string.Empty
		                                            , null, OnAuthSuccess, OnAuthFail);
	}

	private void JoinLoginRoom ()
	{
		RoomManager.CreateJoinRoom (Constants.client, "$service-room$", "AccountLinkRoom", false, null, null
		                            , OnLoginRJoin, OnLoginRFailed);
	}

	#region FacebookCallbackFunctions
	void OnUnityShown (bool isUnityShown)
	{
	}

	private void OnFBInitComplete ()
	{
		if (FB.IsLoggedIn)
		{
			GetMergeToken ();
		}
		else
			FB.Login (string.Empty, OnFBLogin);
	}
	
	private void OnFBLogin (FBResult result)
	{
		if (FB.IsLoggedIn)
		{
			GetMergeToken ();
		}
		else
		{
			// A declined or failed Facebook login only hides the panel.
			popUpBox.HideLoginPanel ();
		}
	}

	private void OnFBProfileReceived (FBResult result)
	{
		if (string.IsNullOrEmpty (result.Error))
		{
			Debug.Log (result.Text);
			popUpBox.HideCloseButton ();
			// Parses the /me response requested with fields id and first_name; first_name becomes
			// the nickname.
			Dictionary<string, object> dict = Json.Deserialize (result.Text) as Dictionary<string, object>;
			PlayerProfile.Nickname = dict ["first_name"].ToString ();
			WebImageManager.LoadPicture(FB.UserId, defaultProfilePic, this, OnImageRetrieved
                                        , 128, 128);
			
			if (!existingUser)
			{
				loginConnection.Send("LinkProfile", PlayerPrefsManager.GetGuestId(),PlayerProfile.Nickname);
			}
			else
			{
				CompleteAccountLinking (false);
			}
		}
		else
		{
			popUpBox.SetErrorMessage (result.Error);
		}
	}

	private void OnImageRetrieved (Texture2D tex)
	{
		PlayerProfile.profileTexture2D = tex;
	}
	#endregion

	#region MultiPlayer
	private void OnMergeJoined (Connection connection) 
	{
		mergeRoomConn = connection;
		mergeRoomConn.AddOnMessage (OnMessageHandler);
	}
	
	private void OnMergeFailed (PlayerIOError error) 
	{
		popUpBox.SetErrorMessage(error.Message);
	}

	private void OnAuthSuccess (Client client)
	{
		Constants.client = client;
		if (Authentication.IsTest)
			client.Multiplayer.DevelopmentServer = new ServerEndpoint("192.168.1.60", 8184);
		JoinLoginRoom ();
	}

	private void OnAuthFail (PlayerIOError error)
	{
		popUpBox.ShowLoginPanel(error.Message);
	}

	private void OnLoginRJoin (Connection connection)
	{
		Debug.Log ("Connected to login room");
		loginConnection = connection;
		connection.AddOnMessage (OnMessageHandler);
	}

	private void OnLoginRFailed (PlayerIOError error)
	{
		Debug.Log ("Failed to connect to login room : "+error);
		popUpBox.SetErrorMessage(error.Message);
	}

	private void OnMessageHandler (object sender, Message message)
	{
		Debug.Log (message);
		switch (message.Type) 
		{
			case "MergeToken":
				mergeToken = message.GetString(0);
				// Unsubscribed before disconnecting, so the merge room sends nothing more into the
				// shared handler. The guest client is then logged out and replaced by the Facebook
				// client.
				mergeRoomConn.OnMessage -= OnMessageHandler;
				mergeRoomConn.Disconnect();
				// Logout basic auth.
				Constants.client.Logout ();
				PlayerIOAuthUser();
				break;
			case "LinkProfile" :
				if (FB.IsLoggedIn)
				{
					// Answers with the guest ID and the merge token kept from the first room.
					loginConnection.Send("LinkProfile", PlayerPrefsManager.GetGuestId(),mergeToken);
				}
				break;
			case "Success" :
				CompleteAccountLinking(true);
				break;
			case "ExistingUser" :
				if (FB.IsLoggedIn)
				{
					// For an existing Facebook player, the profile is fetched first and linking
					// then completes without clearing guest data.
					existingUser = true;
					FB.API ("/me?fields=id,first_name", HttpMethod.GET, OnFBProfileReceived);
				}
				break;
			case "Error" :
				popUpBox.SetErrorMessage(message.GetString(0));
				break;
		}
	}
	#endregion

	private void DisableFacebookButton ()
	{
		GameObject tButtonPanel = GameObject.Find("Canvas/BottomPanel/Button Panel");
		// Hides the panel's third child, chosen by index.
		tButtonPanel.transform.GetChild(2).gameObject.SetActive(false);
	}

	private void CompleteAccountLinking (bool clearPrevData)
	{
		// Update Player Data
		Camera.main.SendMessage ("UpdatePlayerData");
		
		// Guest credentials are wiped only after a "Success" merge.
		if (clearPrevData)
		{
			// Delete GuestID
			PlayerProfile.AnyGuestAccountFound = false;
			PlayerProfile.GuestId = string.Empty;
			PlayerProfile.GuestAccountPassword = string.Empty;
			PlayerPrefs.Save();
		}
		
		// Disable Facebook Button
		DisableFacebookButton();
		
		// Hide Popup and Login Panel
		popUpBox.HideLoginPanel();
		// Disconnect from login room.
		loginConnection.OnMessage -= OnMessageHandler;
		loginConnection.Disconnect ();
	}

	#region BTN CALLBACKS
	public void BtnFacebookLogin ()
	{
		popUpBox.ShowLoginPanel("Logging you in...");
		FBAuthUser ();
	}
	
	public void BtnClose ()
	{
		canceled = true;
		// Either connection may still be null if the flow never reached that step.
		if (mergeRoomConn != null)
			mergeRoomConn.Disconnect ();
		if (loginConnection != null)
			loginConnection.Disconnect ();
		if (FB.IsLoggedIn)
		{
			FB.Logout ();
		}
		popUpBox.HideLoginPanel ();
	}
	#endregion
}
