/*
 * Drives the main menu screen: it shows the cached profile at once, refreshes it after returning
 * from most scenes, and fades out before loading other scenes. Awake fills the coin label and
 * timer. OnLevelWasLoaded triggers the server refresh by name through SendMessage.
 * SetPlayerDetails redraws every field from PlayerProfile, including the best hand and a popup
 * about coins won or lost in the last match.
 */
using Text=UnityEngine.UI.Text;
using Image=UnityEngine.UI.Image;

using UnityEngine;
using System;


public class MainMenu : MonoBehaviour 
{
	/// <summary>
	/// Card sprites indexed by the numbers in PlayerProfile.BestHand; index 52 fills all five slots
	/// when there is no best hand.
	/// </summary>
	public Sprite[] cards;
	public FadeEffect fadeEffect;
	public PokerUI.MessageBox msgBox;
	public Text timerLable;

	public GameObject uiOverlay;

	#region IN_BUILT_CALLS
	void Awake ()
	{
		// start the daily reward timer
		LoginTimer._instance.TotalTimeTaken (timerLable);
		// fade the main menu panel
		fadeEffect.FadeOut (null);

		// Guests get the Facebook linking button.
		if (PlayerProfile.IsGuest)
		{
			EnableFacebookButton ();
		}

		GameObject.Find ("Canvas/BottomPanel/CoinDetails/Coin").GetComponent<Text> ().text 
			= Constants.CurrencyString (PlayerProfile.Coins);
	}

	void OnLevelWasLoaded (int levelIndex)
	{
		// fetch the latest player data from the server
		if (LevelManager.PreviousLevelName != "Leaderboard"
		    && LevelManager.PreviousLevelName != "Settings")
			{
				SendMessage ("UpdatePlayerData");
			}
	}
		
	void OnBackButtonPressed ()	
	{
		fadeEffect.FadeIn (delegate{
			LevelManager.LoadLevel("Authentication");
		});
	}
	#endregion

	// start the daily reward timer
	private void DisplayTimer()
	{
		LoginTimer._instance.TotalTimeTaken (timerLable);
	}

	private void SetPlayerDetails ()
	{
		GameObject tCardPanel;

		// Upadate profile picture
		GameObject.Find ("Canvas/BottomPanel/BasicDetails/ProfilePic").GetComponent<Image>().sprite 
			= WebImageManager.GetImageSprite(PlayerProfile.profileTexture2D);

		GameObject.Find ("Canvas/BottomPanel/BasicDetails/Name").GetComponent<Text> ().text 
			= PlayerProfile.Nickname + string.Empty;

		GameObject.Find ("Canvas/BottomPanel/BasicDetails/LevelLabel").GetComponent<Text> ().text 
			= "Level - " + PlayerProfile.Level;

		// update the coin amount, if you won/lost that instance
		GameObject.Find ("Canvas/BottomPanel/CoinDetails/Coin").GetComponent<SmoothText>().TweenAmount(PlayerProfile.Coins, 1.0f, null);

		// update hands PLayed, hands won, best win amount and best hand
		GameObject.Find ("Canvas/BottomPanel/GameDetails/HandPanel/HandPlayed").GetComponent<Text> ().text 
			= "Hands Played : " + PlayerProfile.HandPlayed;

		GameObject.Find ("Canvas/BottomPanel/GameDetails/HandPanel/HandWon").GetComponent<Text> ().text 
			= "Hands Won : " + PlayerProfile.HandWon;

		GameObject.Find ("Canvas/BottomPanel/GameDetails/AmountPanel/BestWonAmount").GetComponent<Text> ().text 
			= Constants.CurrencyString(PlayerProfile.BestWonAmount);

		tCardPanel = GameObject.Find ("Canvas/BottomPanel/GameDetails/BestHand/CardPanel");
		if (PlayerProfile.BestHand == string.Empty)
		{
			tCardPanel.transform.GetChild(0).GetComponent<Image>().sprite = cards[52];
			tCardPanel.transform.GetChild(1).GetComponent<Image>().sprite = cards[52];
			tCardPanel.transform.GetChild(2).GetComponent<Image>().sprite = cards[52];
			tCardPanel.transform.GetChild(3).GetComponent<Image>().sprite = cards[52];
			tCardPanel.transform.GetChild(4).GetComponent<Image>().sprite = cards[52];
		}
		else
		{
			// BestHand must hold five colon-separated card indices. For example, "0:13:26:39:51"
			// sets the slots to cards[0], cards[13], cards[26], cards[39] and cards[51].
			string[] tBestHand = PlayerProfile.BestHand.Split(':');
			tCardPanel.transform.GetChild(0).GetComponent<Image>().sprite = cards[int.Parse(tBestHand[0])];
			tCardPanel.transform.GetChild(1).GetComponent<Image>().sprite = cards[int.Parse(tBestHand[1])];
			tCardPanel.transform.GetChild(2).GetComponent<Image>().sprite = cards[int.Parse(tBestHand[2])];
			tCardPanel.transform.GetChild(3).GetComponent<Image>().sprite = cards[int.Parse(tBestHand[3])];
			tCardPanel.transform.GetChild(4).GetComponent<Image>().sprite = cards[int.Parse(tBestHand[4])];
		}

		// show earning and losing popup in main menu
		if (PlayerProfile.coinsChange != 0 && Lobby.dataUpdated) 
		{
			if (LevelManager.PreviousLevelName == "Game" 
			    || LevelManager.PreviousLevelName == "PrivateRoom"
			    || LevelManager.PreviousLevelName == "Tournament")
			{
				// coinsChange is old minus new, so a positive value means coins went down: 1000 to
				// 800 gives 200, and the popup says "lost" with 200 formatted by CurrencyString.
				string tMessage = PlayerProfile.coinsChange > 0 ? "lost" : "earned";
				
				string message = string.Format("You {0} {1} in your last match." ,
				                               tMessage, Constants.CurrencyString(Mathf.Abs(PlayerProfile.coinsChange)));
				msgBox.Show (message, null, PokerUI.MessageBoxType.NONE);
			}
		}
	}

	private void EnableFacebookButton ()
	{
		GameObject tButtonPanel = GameObject.Find("Canvas/BottomPanel/Button Panel");
		// The panel is found by its child name.
		tButtonPanel.transform.FindChild ("Facebook Panel").gameObject.SetActive (true);
	}

	#region BUTTON CALLBACKS
	private void BtnBack()
	{
		OnBackButtonPressed();
	}

	private void BtnLeaderboard() 
	{
		fadeEffect.FadeIn (delegate {
			LevelManager.LoadLevel("Leaderboard");
		});
	}
	
	private void BtnStore() 
	{
		fadeEffect.FadeIn (delegate {
			LevelManager.LoadLevel("Store");
		});
	}

	public void BtnSettings()
	{
		fadeEffect.FadeIn (delegate {
			LevelManager.LoadLevel("Settings");
		});
	}
	
	public void BtnCanje()
	{
		fadeEffect.FadeIn (delegate {
			LevelManager.LoadLevel("Canje");
		});
	}

	//sets the flag when daily reward window is clicked
	public void BtnDailyReward()
	{
		DailyReward._instance.ToggelRewardWindow ();
	}
	#endregion
}
