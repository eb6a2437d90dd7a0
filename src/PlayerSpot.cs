/*
 * Drives one seat on the table view. Awake looks up child objects by path, and private handlers
 * update the name, money, avatar, turn timer, chat bubble and crown. The taken flag and the player
 * reference decide which changes apply, and asynchronous detail loads check that the seat still
 * holds the same player. Card transforms move between deck and hand by reparenting plus a Tween.
 * Chip movements spawn one token per color from TokenManager and tween each to the new parent's
 * origin.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using PlayerIOClient;
using UnityEngine;

#endregion

public class PlayerSpot : MonoBehaviour
{
	/// <summary>
	/// Seconds a chat bubble stays up before HideChatBubble clears it.
	/// </summary>
	const int chatDisplayTime = 5;

	#region Fields

	public Texture2D defaultImg;
	public Texture2D maskImg;
	/// <summary>
	/// Index i pairs with player.holeCards[i]; methods below address entries 0 and 1 directly, so
	/// the array must hold two transforms.
	/// </summary>
	public Transform[] cards = new Transform[2];
	private GameObject chatBubble;
	private TextMesh chatText;
	public Transform deckT;
	private Transform hand;
	//Empty message
	private GameObject waitText,
		sitButton;
	//Stack of tokens
	private Transform tokenStackPosition;

	private Transform stackPosition;
	private SpriteRenderer profileImg;
	private TextMesh playerName, money;
	private GameObject crown;

	private SpriteTimer timer;
	private Player player;

	/// <summary>
	/// Shared by every seat; cardSprites is indexed directly by a card index, so -1 cannot be used
	/// as a key.
	/// </summary>
	public static Sprite cardBackSprite;
	public static Sprite[] cardSprites;
	private bool taken, timeOut;
	private bool isChatDisplayed;
	private Coroutine hideChat;
	

	#endregion

	public Transform Hand
	{
		get { return hand; }
	}

	#region Methods

	
	/// <summary>
	/// Gets all those images that we will be using for the player spot
	/// </summary>
	private void Awake()
	{
		// These child paths must exist in the seat object; a missing one makes the chained
		// .gameObject or GetComponent call throw.
		hand = transform.FindChild("Hand");
		
		waitText = transform.FindChild("Text").gameObject;
		sitButton = transform.FindChild("SitButton").gameObject;
		profileImg = transform.FindChild("ProfileImgFrame/ProfileImg").GetComponent<SpriteRenderer>(); 
		playerName = transform.FindChild("TextFrame/Name").GetComponent<TextMesh>();
		money = transform.FindChild("TextFrame/Money").GetComponent<TextMesh>();

		// Both fields point at the same "Stack" child: its first child is the stack amount label,
		// and the transform itself is where token flights start or end.
		tokenStackPosition = transform.FindChild("Stack");

		stackPosition = transform.FindChild("Stack");

		timer = transform.FindChild("Timer").GetComponent<SpriteTimer>();
		crown = transform.FindChild("Crown").gameObject;

		chatBubble = transform.FindChild("ChatBubble").gameObject;
		chatText = chatBubble.transform.GetChild(0).GetComponent<TextMesh>();
	}

	//The empty seat message for the player, we display it if no one is taken the seat
	private void EnableEmptyMsg()
	{
		// The wait text appears only on a free seat.
		if (!taken)
		{
			waitText.SetActive(true);
		}
	}

	//Disable the sit button public message or the image button
	private void DisableSit()
	{
		waitText.SetActive(false);
		sitButton.SetActive(false);
	}

	//Disable sit button only if the player is not taken
	private void DisableSitButton()
	{
		if (!taken)
		{
			sitButton.SetActive(false);
		}
	}

	//to enable sit message only if the player is not taken
	private void OpenForSit()
	{
		if (taken)
			return;
		sitButton.SetActive(true);
	}

	//Let the player take the seat if it is available
	private void TookSeat(Player p)
	{
		// The player must be set first, because SetProfileImage writes the sprite onto it.
		this.player = p;
		taken = true;

		playerName.text = "New Player";
		playerName.gameObject.SetActive(true);
		money.gameObject.SetActive(true);
		profileImg.gameObject.SetActive(true);

		// Clearing the text makes SmoothText's parse fail to 0, so SetMoney counts up from zero;
		// with handMoney 1500 the label tweens 0 to 1500 over 0.5 s.
		money.text = string.Empty;
		
		DisableSit();

		DisplayHand();
		SetMoney(p.handMoney);
		// The seat is treated as the local player's when the id equals the profile id or that id
		// prefixed with "simple"; anyone else gets avatar 0 until SetPlayerDetails loads theirs.
		if (p.UniqueId != PlayerProfile.UniqueId && p.UniqueId != "simple" + PlayerProfile.UniqueId)
		{
		    SetProfileImage(AvatarManager.GetMaskedSprite(0));
		    SetPlayerDetails(p);
			
		}else{
			playerName.text = PlayerProfile.Nickname;
			// For the local player a guest uses the chosen avatar index, others get the profile
			// texture cut by maskImg, and with no texture avatar 0 is used.
			if (PlayerProfile.profileTexture2D != null)
			{
				if (PlayerProfile.IsGuest)
                {
                    SetProfileImage(AvatarManager.GetMaskedSprite(PlayerProfile.AvatarIndex));
				}
				else
				{
					SetProfileImage(WebImageManager.GetImageSprite(TextureMask.CreateUsingMaskAlpha(PlayerProfile.profileTexture2D, maskImg), 64));
				}
			}else{
			    SetProfileImage(AvatarManager.GetMaskedSprite(0));
            }
		}
		
	    crown.SendMessage("Hide");
	}

	//to leave that seat
	private void LeftSeat(Player p)
	{
		// The reference check ignores a leave for a player other than the one seated.
		if (this.player == p)
		{
			taken = false;

			playerName.text = string.Empty;

			playerName.gameObject.SetActive(false);
			money.gameObject.SetActive(false);
			profileImg.gameObject.SetActive(false);

			HideHand();
			timer.StopTimer();

		    // This cancels the chat hide timer, pending token flights to the pot and card turns
		    // before the bubble is cleared.
		    StopAllCoroutines();
		    OffChatBubble();
		    crown.SendMessage("Hide");
		}
	}

	void TimeOut()
	{
		// TimeOut dims the avatar to 35% grey; Active restores full color only if TimeOut had set
		// the flag.
		profileImg.color = new Color(0.35f, 0.35f, 0.35f, 1);

		timeOut = true;
	}

	void Active()
	{
		if(!timeOut)
			return;
		timeOut = false;
		profileImg.color = new Color(1, 1, 1, 1);
	}

	void ShowHand()
	{
	}
	
	void SetMoney(int amount)
	{
		money.GetComponent<SmoothText>().TweenAmount(amount,.5f);
	}

	void SetProfileImage(Sprite sprite)
	{
		// Requires a seated player; storing the sprite on the Player lets a later seating reuse
		// it.
		player.profileImg = sprite;
		profileImg.sprite = sprite;
	}
	
	void SetCards()
	{
		// Each card turns to the face for holeCards[i], so SetHand must have replaced the -1
		// entries first.
		for( int i=0; i<player.holeCards.Length; i++)
			StartCoroutine(TurnCard(cards[i], player.holeCards[i], .5f));
	}

	void DisplayHand()
	{
	}

	//Send the cards back to the deck
	void HideHand()
	{
		ReturnCardsToDeck(deckT);
	}

	void ImageCallback(Texture2D tex)
	{
		player.maskedProfileImg = AvatarManager.GetMaskedSprite(tex);
		SetProfileImage(player.maskedProfileImg);
		player.loadedData = true;
	}

	void SetPlayerDetails(Player p)
	{
		// loadedData is set only after the avatar is known, so later seatings of the same Player
		// skip the request.
		if(p.loadedData)
		{
			playerName.text = p.Nickname;
			SetProfileImage(p.maskedProfileImg);
			return;
		}
		DatabaseManager.GetUserDetails(Constants.client, p.UniqueId, ( result ) =>
		{
			// The reply can arrive after the seat changed hands; it is dropped unless p is still
			// the seated player.
			if(result == null || p != player)
				return;
			p.SetNickName(result.GetString("nickname"));
            playerName.text = result.GetString("nickname");
			// Ids starting with "simple" take an avatar index from the result. Other ids load a
			// web picture at 128 by 128 under the id with its first two characters removed.
			if(p.UniqueId.StartsWith("simple"))
			{
				p.maskedProfileImg = AvatarManager.GetMaskedSprite( result.GetInt("avatar") );
				SetProfileImage(p.maskedProfileImg);
				p.loadedData = true;
			}
			else
			{
				// The picture arrives later still, so the seated player is checked again before
				// ImageCallback runs.
				WebImageManager.LoadPicture(p.UniqueId.Remove(0,2),defaultImg ,this, tex => { if(p == player) ImageCallback(tex); }, 128, 128);
			}
		} );
	}
	
	void PlayerLeftTheSeat()
	{
		// Turns both card transforms face down; this needs a seated player for the loop bound.
		for( int i=0; i<player.holeCards.Length; i++)
		{
			cards[i].GetComponent<SpriteRenderer>().sprite = cardBackSprite;
		}
	}

	void OnCardDealComplete()
	{
		// Once dealing finishes, an empty seat sends its cards back to the deck.
		if(!taken)
		{
			HideHand();
		}
	}

	void SetStackAmount(int amt)
	{
		// At zero the label tweens down and hides in the finish callback; otherwise it is
		// activated first so the tween is visible.
		if(amt == 0)
		{
			tokenStackPosition.GetChild(0).GetComponent<SmoothText>().TweenAmount(0, .5f, delegate ()
			{
				tokenStackPosition.GetChild(0).gameObject.SetActive(false);
			});
		}
		else
		{
			tokenStackPosition.GetChild(0).gameObject.SetActive(true);
			tokenStackPosition.GetChild(0).GetComponent<SmoothText>().TweenAmount(amt, .5f);
		}

	}

	//PUT THE TOTAL AMOUNT OF STACK DIRECTLY IN PLAYERS HAND
	public void TweenTokensStackToHand(int amount, GameObject tokenPrefab)
	{
		// Example: amount 60 gives 50 then 10, so two tokens, green and yellow, the second
		// starting 0.05 s after the first.
		List<Color> tokenTypes = TokenManager.GetTokensForAmount(amount);
		float delay = 0.05f;
		for (int i = 0; i < tokenTypes.Count; i++)
		{
			Transform token = ((GameObject)Instantiate(tokenPrefab, Vector3.zero, Quaternion.identity)).transform;
			token.SetParent(stackPosition);
			token.localPosition = new Vector3(0, 0, -1);
			token.GetComponent<SpriteRenderer>().color = tokenTypes[i];
			// Reparenting with worldPositionStays true keeps the token where it spawned at the
			// stack, so the tween to local zero flies it to the seat's origin.
			token.SetParent(transform,true);
			token.GetComponent<Tween>().StartTween(token.localPosition,Vector3.zero,0.25f,i*delay,null);
		}
	}

	//THIS IS WHEN SOMEONE COLLECTS HIS TOKENS FROM THE PLAYER'S HAND TO HIS STACK
	public void TweenTokensHandToStack(int amount, GameObject tokenPrefab)
	{
		// This mirrors TweenTokensStackToHand: tokens spawn at the seat's origin and fly to the
		// stack.
		List<Color> tokenTypes = TokenManager.GetTokensForAmount(amount);
		float delay = 0.05f;
		for (int i = 0; i < tokenTypes.Count; i++)
		{
			Transform token = ((GameObject)Instantiate(tokenPrefab, Vector3.zero, Quaternion.identity)).transform;
			token.SetParent(transform);
			token.localPosition = new Vector3(0, 0, -1);
			token.GetComponent<SpriteRenderer>().color = tokenTypes[i];
			token.SetParent(stackPosition,true);
			token.GetComponent<Tween>().StartTween(token.localPosition,Vector3.zero,0.25f,i*delay,null);
		}
	}

	//THIS IS FOR COLLECTING TOKENS FROM ALL THE LOCATIONS TO POT
	public void TweenTokensToPot(int amount, GameObject tokenPrefab, Transform potPos)
	{
		StartCoroutine(TweenTokensToPotC(amount, tokenPrefab, potPos));
	}

	private System.Collections.IEnumerator TweenTokensToPotC(int amount, GameObject tokenPrefab, Transform potPos)
	{
		// Spawning starts on the next frame rather than inside the TweenTokensToPot call.
		yield return null;

		List<Color> tokenTypes = TokenManager.GetTokensForAmount(amount);
		float delay = 0.05f;
		for (int i = 0; i < tokenTypes.Count; i++)
		{
			Transform token = ((GameObject)Instantiate(tokenPrefab, Vector3.zero, Quaternion.identity)).transform;
			token.SetParent(stackPosition);
			token.localPosition = new Vector3(0, 0, -1);
			token.GetComponent<SpriteRenderer>().color = tokenTypes[i];
			token.SetParent(potPos,true);
			token.GetComponent<Tween>().StartTween(token.localPosition,Vector3.zero,0.25f,i*delay,null);
		}
	}

	//GIVE THE AMOUNT TO PLAYERS HAND FROM THE POT. THIS IS CALLED WHEN SOMEONE WINS SOMETHING
	public void TweenTokensFromPot(int amount, GameObject tokenPrefab, Transform potPos)
	{
		// Winnings spawn at the pot's origin and fly to the seat's origin with the same 0.05 s
		// stagger.
		List<Color> tokenTypes = TokenManager.GetTokensForAmount(amount);
		float delay = 0.05f;
		for (int i = 0; i < tokenTypes.Count; i++)
		{
			Transform token = ((GameObject)Instantiate(tokenPrefab, Vector3.zero, Quaternion.identity)).transform;
			token.SetParent(potPos);
			token.localPosition = new Vector3(0, 0, -1);
			token.GetComponent<SpriteRenderer>().color = tokenTypes[i];
			token.SetParent(transform,true);
			token.GetComponent<Tween>().StartTween(token.localPosition,Vector3.zero,0.25f,i*delay,null);
		}
	}

	void ShowMessage(string msg)
	{
	    // A new message replaces the old bubble text and stops the earlier hide coroutine.
	    if (isChatDisplayed)
	    {
            // isChatDisplayed is true only while HideChatBubble is pending, so hideChat holds a
            // running coroutine here.
            StopCoroutine(hideChat);
            OffChatBubble();
	    }
	    SetChatText(msg);
	    hideChat = StartCoroutine(HideChatBubble());
	}
	private void SetChatText(string text)
	{
		chatBubble.SetActive(true);
		chatText.text = text;
	}
	void OffChatBubble()
	{
		chatBubble.SetActive(false);
		chatText.text = string.Empty;
	}

	void ShowCrown()
	{
		crown.SendMessage("Show");
	}

	void HideCrown()
	{
		crown.SendMessage("Hide");
	}

	System.Collections.IEnumerator HideChatBubble()
	{
	    // StartCoroutine runs this up to the first yield at once, so the flag is already set when
	    // ShowMessage returns.
	    isChatDisplayed = true;
		yield return new WaitForSeconds(chatDisplayTime);
	    OffChatBubble();
	    isChatDisplayed = false;
	}

	System.Collections.IEnumerator TurnCard(Transform card, int cardIndex, float duration = .5f)
	{
		// Starts the card's own turn coroutine and ends one frame later; cardIndex must be a valid
		// cardSprites index.
		StartCoroutine(card.GetComponent<CardUI>().TurnAndChange(cardSprites[cardIndex], duration));
		yield return null;
	}

	/// <summary>
	/// Each card keeps its world position when reparented, then tweens over 0.1 s to x -0.5 and x
	/// 0.5 in the hand, the second at z -0.1 so the cards sit at different depths.
	/// </summary>
	public void DealCards( float delay1, float delay2)
	{
		cards[0].SetParent(hand,true);
		cards[0].GetComponent<Tween>().StartTween(cards[0].localPosition,new Vector3(-.5f,0,0),0.1f,delay1,null);

		cards[1].SetParent(hand,true);
		cards[1].GetComponent<Tween>().StartTween(cards[1].localPosition,new Vector3(.5f,0,-0.1f),0.1f,delay2,null);
	}

	void ReturnCardsToDeck(Transform deck)
	{
		// Only the first card's parent is checked, so both cards are assumed to move together.
		if(cards[0].parent == hand)
		{
			cards[0].GetComponent<CardUI>().ChangeSprite(Game.CardBackSprite);
			cards[0].SetParent(deck,true);
			cards[0].GetComponent<Tween>().StartTween(cards[0].localPosition,Vector3.zero,0.2f,null);

			cards[1].GetComponent<CardUI>().ChangeSprite(Game.CardBackSprite);
			cards[1].SetParent(deck,true);
			cards[1].GetComponent<Tween>().StartTween(cards[1].localPosition,Vector3.zero,0.2f,null);

			if(cards[0].localScale!=Vector3.one)
			{

			}
		}
		
	}

	void DisplayCardsAtDeck(Transform deck)
	{
		// Reparenting with worldPositionStays false snaps the cards without animation, forcing
		// unit scale and the back sprite.
		if(cards[0].parent != deck)
		{
			cards[0].SetParent(deck,false);
			cards[0].localScale = Vector3.one;
			cards[0].GetComponent<CardUI>().ChangeSprite(Game.CardBackSprite);


			cards[1].SetParent(deck,false);
			cards[1].localScale = Vector3.one;
			cards[1].GetComponent<CardUI>().ChangeSprite(Game.CardBackSprite);
		}
	}

	void DisplayCardsAtHand(Transform deck)
	{
		if(cards[0].parent != hand)
		{
			cards[0].SetParent(hand,false);
			cards[0].localScale = Vector3.one;

			cards[1].SetParent(hand,false);
			cards[1].localScale = Vector3.one;

			// Faces are shown only when both hole cards are known; otherwise the current sprites
			// stay.
			if(player.holeCards[0] != -1 && player.holeCards[1] != -1)
			{
				cards[0].GetComponent<SpriteRenderer>().sprite = cardSprites[player.holeCards[0]];
				cards[1].GetComponent<SpriteRenderer>().sprite = cardSprites[player.holeCards[1]];
			}
		}
	}

	#endregion
}
