/// <summary>
/// Card ranks from Two (0) up to Ace (12), with None (-1) for no card.
/// </summary>
public enum CardRank
{
    None = -1,
    Two = 0,
    Three,
    Four,
    Five,
    Six,
    Seven,
    Eight,
    Nine,
    Ten,
    Jack,
    Queen,
    King,
    Ace
}
