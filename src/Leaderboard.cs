/*
 * Shows the top leaderboard entries, plus the local player's rank and winnings. Start fires two
 * independent requests, one for the local win amount and one for up to 100 records, and either
 * reply rewrites the local player row with whatever is known so far. When the list arrives, the
 * local rank is found by its position. A coroutine then requests each entry's user details one at
 * a time and adds a row per entry in rank order. Callbacks check this == null, so replies that
 * arrive after the scene is destroyed are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PlayerIOClient;



public class Leaderboard : MonoBehaviour 
{
	//----------------------Assigning object from scene------------------------
	public Image loadingImage;
	public Text errorText;
	public RectTransform contentHeader;
	public GameObject localPlayerObj;
	public GameObject scorePrefab;
	public FadeEffect fadeEffect;

	/// <summary>
	/// Stays "?" until the leaderboard reply arrives, then becomes the 1-based list position or
	/// "100+".
	/// </summary>
	private string localPlayerRank = "?";
	/// <summary>
	/// Stays -1 until the win-amount reply arrives; the leaderboard callback shows whatever value
	/// is held at that moment.
	/// </summary>
	private long localPlayerWinAmount = -1;
	private const int MAX_NUMBER_OF_RECORD = 100;

	#region IN_BUILT_CALLS
	void Awake ()
	{
		fadeEffect.FadeOut(null);
	}
	
	void Start ()
	{
		DatabaseManager.RetrieveLocalPlayerWinAmount (Constants.client, 
		                                              delegate (long winAmount) {
														// Unity reports a destroyed component as null, so a
														// reply that arrives after leaving the scene does
														// nothing.
														if (this == null)
															return;
														localPlayerWinAmount = winAmount;
			SetLocalPlayerData(localPlayerRank, WebImageManager.GetImageSprite(PlayerProfile.profileTexture2D)
			                   ,PlayerProfile.Nickname, winAmount);
		});
		DatabaseManager.RetrieveLeaderboard(Constants.client, MAX_NUMBER_OF_RECORD, OnLeaderboardRetrive);
	}
	#endregion

	public void BtnBack ()
	{
		// Stops the detail-fetching loop, so it sends no more requests while the scene fades out.
		StopAllCoroutines();
		fadeEffect.FadeIn (delegate {
			LevelManager.LoadLevel("MainMenu");
		});
	}

	#region Leaderboard functionality
	private void OnLeaderboardRetrive (DatabaseObject[] scoreList)
	{
		Debug.Log("Leaderboard retrieved. "+(scoreList == null ? 0 : scoreList.Length));
		bool localFound = false;
		loadingImage.gameObject.SetActive (false);
		// A null list shows the error text and builds no rows.
		if (scoreList == null)
		{
			errorText.gameObject.SetActive(true);
			return;
		}

		for (int i = 0; i < scoreList.Length; i++)
		{
			// Entries are keyed either by the plain unique ID or by "simple" followed by it. The
			// first match gives the rank, e.g. index 4 becomes "5".
			if (scoreList [i].Key == PlayerProfile.UniqueId
			    || scoreList [i].Key == "simple" + PlayerProfile.UniqueId)
			{
				localFound = true;
				localPlayerRank = (i + 1).ToString();
				SetLocalPlayerData(localPlayerRank, WebImageManager.GetImageSprite(PlayerProfile.profileTexture2D)
				                   ,PlayerProfile.Nickname, localPlayerWinAmount);
				break;
			}
		}

		if (!localFound)
		{
			// The player is not among the returned records, so the rank reads "100+".
			localPlayerRank = MAX_NUMBER_OF_RECORD + "+";
			SetLocalPlayerData(MAX_NUMBER_OF_RECORD + "+", WebImageManager.GetImageSprite(PlayerProfile.profileTexture2D)
			                   ,PlayerProfile.Nickname, localPlayerWinAmount);
		}
		StartCoroutine (FetchingRecord (scoreList));
	}

	private IEnumerator FetchingRecord (DatabaseObject [] scoreList)
	{
		bool fetching = false;
		int rank = 0;

		// Only one detail request is open at a time. The fetching flag blocks new requests, and
		// the loop checks every frame until the callback advances rank.
		while (rank < scoreList.Length)
		{
			if(!fetching)
			{
				fetching = true;

				DatabaseManager.GetUserDetails (Constants.client, scoreList[rank].Key,  delegate (DatabaseObject result){
						if (this == null)
							return;
						// Keys starting with "simple" get a guest row with an avatar index; all
						// other keys get a row whose picture is downloaded.
						if (scoreList[rank].Key.StartsWith("simple"))
							SetGuestPlayerDetails(rank + 1, result.GetInt("avatar"), result.GetString("nickname")
						                      , scoreList[rank].GetLong("winamount"));
						else
						SetFbPlayerDetails(rank + 1, result.GetString("nickname")
						                   , scoreList[rank].GetLong("winamount"), scoreList[rank].Key);
						// rank is captured by the closure, so this increment moves the coroutine
						// on to the next entry; the row just built showed rank + 1.
						rank++;
						fetching=false;
				});
			}
			yield return null;
		}
	}
	
	private void SetGuestPlayerDetails (int rank, int avatarIndex, string name, long amount)
	{
		GameObject tScorePrefab = (GameObject)Instantiate (scorePrefab, Vector3.zero, Quaternion.identity);
		tScorePrefab.transform.GetChild (0).GetChild (0).GetComponent<Text> ().text = rank + string.Empty;
		tScorePrefab.transform.GetChild (1).GetChild (0).GetComponent<Image> ().sprite 
			= AvatarManager.GetMaskedSprite (avatarIndex);
		tScorePrefab.transform.GetChild (2).GetChild (0).GetComponent<Text> ().text = name;
		tScorePrefab.transform.GetChild (2).GetChild (1).GetComponent<Text> ().text = Constants.CurrencyString(amount);
		
		// SetParent keeps the world transform by default, which can change local scale under a
		// scaled canvas, so scale is reset to 1 afterwards.
		tScorePrefab.GetComponent<RectTransform> ().SetParent (contentHeader);
		tScorePrefab.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 1f, 1f);
	}

	private void SetFbPlayerDetails (int rank, string name, long amount, string id)
	{
		GameObject tScorePrefab = (GameObject)Instantiate (scorePrefab, Vector3.zero, Quaternion.identity);
		tScorePrefab.transform.GetChild (0).GetChild (0).GetComponent<Text> ().text = rank + string.Empty;
		tScorePrefab.transform.GetChild(2).GetChild (0).GetComponent<Text> ().text = name;
		tScorePrefab.transform.GetChild(2).GetChild (1).GetComponent<Text> ().text = Constants.CurrencyString(amount);

		tScorePrefab.GetComponent<RectTransform> ().SetParent (contentHeader);
		tScorePrefab.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 1f, 1f);

		// The picture ID is the key minus its first two characters. The row has no picture until
		// this download callback sets the masked sprite.
		WebImageManager.LoadPicture(id.Substring(2), null, this, delegate (Texture2D img) {
			tScorePrefab.transform.GetChild (1).GetChild (0).GetComponent<Image> ().sprite = 
				AvatarManager.GetMaskedSprite(img);
		}, 128, 128);
	}

	private void SetLocalPlayerData (string rank, Sprite playerSprite, string name, long amount)
	{
		// Relies on the fixed child order of localPlayerObj: rank text under child 0, picture at
		// 1, name at 2, amount at 3.
		localPlayerObj.transform.GetChild (0).GetChild (0).GetComponent<Text> ().text = rank;
		localPlayerObj.transform.GetChild (1).GetComponent<Image> ().sprite = playerSprite;
		localPlayerObj.transform.GetChild (2).GetComponent<Text> ().text = name;
		localPlayerObj.transform.GetChild (3).GetComponent<Text> ().text = Constants.CurrencyString(amount);
	}
	#endregion
}
