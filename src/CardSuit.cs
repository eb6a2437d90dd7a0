/// <summary>
/// The four suits numbered 0 to 3, with None (-1) for no suit.
/// </summary>
public enum CardSuit
{
    None = -1,
    Clubs = 0,
    Diamonds = 1,
    Hearts = 2,
    Spades = 3
}
