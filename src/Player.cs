/*
 * Holds one player's table state: identifiers, money and the two hole cards, stored both as
 * indices and as Card objects. Both constructors call NewRound, which resets the cards so SetHand
 * can fill them.
 */
using UnityEngine;

public class Player {
	private int id;
	private string uniqueId;
	private string nickname;
	public int seat = -1;
	public bool packed;
	public int totalMoney;
	public int handMoney;
	public bool hasPlayedThisRound;
	public Hand hand = new Hand();
	
	public Sprite profileImg;
	public Sprite maskedProfileImg;
	public int[] holeCards;
	public Card[] holeCardsC;

	public bool loadedData = false;

	public Player(int id,string uniqueId, int seat=-1)
	{
		this.id = id;
		this.uniqueId = uniqueId;
		this.seat = seat;
		loadedData = false;
		NewRound();
	}

	public Player(int id,string uniqueId, string nick, int seat=-1)
	{
		this.id = id;
		this.uniqueId = uniqueId;
		this.nickname = nick;
		this.seat = seat;
		loadedData = false;
		NewRound();
	}

	public int Id{get{return id;}}
	public string UniqueId{get{return uniqueId;}}
	public string Nickname{get{return nickname;}}
	/// <summary>
	/// True whenever handMoney is exactly zero.
	/// </summary>
	public bool AllIn{get{return handMoney == 0;}}

	public void SetNickName(string nick)
	{
		nickname = nick;
	}

	public void NewRound()
	{
		packed = false;
		// The constructors call NewRound, so hand is null after construction despite its field
		// initializer.
		hand = null;
		// -1 marks an unknown card; SetHand relies on these two-slot arrays existing.
		holeCards = new int[2]{-1,-1};
		holeCardsC = new Card[2];
	}

	public void SetHand(int c1, int c2)
	{
		holeCards[0] = c1;
		holeCards[1] = c2;

		holeCardsC[0] = Card.FromIndex(c1);
		holeCardsC[1] = Card.FromIndex(c2);
	}
}
