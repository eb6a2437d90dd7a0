/*
 * Holds one playing card decoded from a single index; a new Card has index -1 and None suit and
 * rank.
 */
using System;

public class Card
{
	private CardSuit suit;
	private CardRank rank;
	private int index = -1;

	public Card ()
	{
		index = -1; //No card.
		this.suit = CardSuit.None;
		this.rank = CardRank.None;
	}

	public int Index {
		get {
			return this.index;
		}
	}

	public CardSuit Suit {
		get {
			return this.suit;
		}
	}

	public CardRank Rank {
		get {
			return this.rank;
		}
	}

	/// <summary>
	/// Rank is id % 13 and suit is id / 13; for example, 27 gives rank value 1 and suit value 2.
	/// </summary>
	public static Card FromIndex (int id)
	{
		return new Card()
		{
			index = id,
			rank = (CardRank) (id % 13),
			suit = (CardSuit) (id / 13)
		};
	}

	public override string ToString ()
	{
		return string.Format ("[Card: Index={0}, Suit={1}, Rank={2}]", Index, Suit, Rank);
	}
}
