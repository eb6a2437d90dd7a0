/*
 * Creates a new guest account through a chain of asynchronous PlayerIO callbacks. RegisterNewGuest
 * logs in through the guest-registration service, and the resulting client joins a service room
 * whose "GuestID" message supplies the user name. A random password is then generated, and both
 * values are used to register through the public authentication service. All state is static and
 * shared, so only one registration can be in flight at a time. The stored callback gets true once
 * the new client is installed in Constants.client, or false when retries run out or the room
 * reports an error.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

using PlayerIOClient;

public class GuestRegistration 
{
	//*******************************Profile Creation Variables************************************
	private static Client basicAuthClient;
	private static Connection basicAuthConnection;
	/// <summary>
	/// Failure counters for the two authentication steps; each RegisterNewGuest call resets both.
	/// </summary>
	private static int guestRetryCount = 0;
	private static int registerRetryCount = 0;
	private static string userId;
	private static string password;

	/// <summary>
	/// Overwritten by each RegisterNewGuest call, so a second call made mid-registration also
	/// receives the first one's result.
	/// </summary>
	private static Action<bool> postRegisterCB = null;

	public static void RegisterNewGuest ( Action<bool> callback )
	{
		guestRetryCount = 0;
		registerRetryCount = 0;
		postRegisterCB = callback;
		AuthenticateGuest();
	}

	private static void AuthenticateGuest()
	{
		Dictionary<string, string> AuthParams = new Dictionary<string, string> ();
		AuthParams.Add("userId","guest");
		PlayerIO.Authenticate(
			Constants.gameId,            //Game id
			"guestregister",            //The authentication service
			AuthParams,//Authenication arguments
			null, //Connection arguments
			OnAuthSuccess,
			OnAuthFail
		);
	}

	private static void JoinGuestIDRoom ()
	{
		basicAuthClient.Multiplayer.CreateJoinRoom("$service-room$", "GuestIDRoom",false, null, null,
		                                           OnGuestRJoin, OnGuestRFail);
	}

	private static void CreateAccount()
	{
		Dictionary<string, string> AuthParams = new Dictionary<string, string> ();
		AuthParams.Add("register","true");
		AuthParams.Add("username",userId);
		AuthParams.Add("password",password);
		
		PlayerIO.Authenticate(
			Constants.gameId,            //Game id
			"public",            //The authentication service
			AuthParams,//Authenication arguments
			null, //Connection arguments
			OnRegisterSuccess,
			OnRegisterFail
		);
	}

	#region GuestIdProcessing
	private static void OnAuthSuccess(Client c)
	{
		basicAuthClient = c;
		if (Authentication.IsTest)
			basicAuthClient.Multiplayer.DevelopmentServer = new ServerEndpoint("192.168.1.60", 8184);

		JoinGuestIDRoom();
	}
	
	private static void OnAuthFail(PlayerIOError error)
	{ 
		Debug.Log ("Failed to join BasicAuth : " + error.Message);
		guestRetryCount++;
		if (guestRetryCount > 2)
		{
			postRegisterCB(false);
		}
		else
		{
			AuthenticateGuest();
		}
	}
	
	private static void OnGuestRJoin (Connection connection) 
	{
		Debug.Log ("Connected to guest ID room");
		basicAuthConnection = connection;
		connection.AddOnMessage (OnMessageHandler);
	}
	
	private static void OnGuestRFail (PlayerIOError error) 
	{ 
		Debug.Log ("Failed to join GuestID room : " + error.Message);
		// A failed room join is not retried; it ends the registration at once.
		postRegisterCB(false);
	}
	#endregion

	private static void OnRegisterSuccess (Client c) 
	{
		PlayerProfile.GuestId = userId;
		PlayerProfile.GuestAccountPassword = password;
		PlayerProfile.AnyGuestAccountFound = true;

		Constants.client = c;
		if (Authentication.IsTest)
			Constants.client.Multiplayer.DevelopmentServer = new ServerEndpoint("192.168.1.60", 8184);
		postRegisterCB(true);
	}

	private static void OnRegisterFail (PlayerIOError error)
	{ 
		Debug.Log ("Failed to Register : " + error.Message);
		
		registerRetryCount++;
		if (registerRetryCount > 2)
		{
			postRegisterCB(false);
		}
		else
		{
			CreateAccount();
		}
	}

	//-------------------------------------------MESSAGE EVENT-------------------------------------------
	private static void OnMessageHandler (object sender, Message message) 
	{
		switch (message.Type) 
		{
			case "GuestID" :
				// The room connection is closed once the name arrives, and registration then runs
				// through the separate public service using the stored name and password.
				password = RandomString();
				userId = message.GetString(0);                                    
				basicAuthConnection.Disconnect();
				CreateAccount();
				break;
			case "Error" :
				Debug.Log ("GuestID Room returned error");
				basicAuthConnection.Disconnect();
				basicAuthClient.Logout();
				postRegisterCB(false);
				break;
		}
	}

	#region Util

	private static string RandomString ()
	{
		string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		StringBuilder stringBuild = new StringBuilder();
		// Rejection sampling keeps every character equally likely: with 36 characters the limit is
		// 256 - (256 % 36) = 252, so bytes 252 to 255 are skipped and each character gets exactly
		// 7 of the 252 accepted values.
		int limit = 256 - (256 % chars.Length);
		byte[] buffer = new byte[1];
		using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
		{
			// Skipped bytes add no character, so building the 8-character password may take more
			// than 8 draws.
			while (stringBuild.Length < 8)
			{
				rng.GetBytes(buffer);
				if (buffer[0] >= limit)
					continue;
				stringBuild.Append(chars[buffer[0] % chars.Length]);
			}
		}
		return stringBuild.ToString();
	}
	#endregion
}
