/// <summary>
/// Placeholder for a player's hand; Player only creates one.
/// </summary>
public class Hand
{
}
