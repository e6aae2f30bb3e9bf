/// <summary>
/// Pairs a card identity with its view; both are fixed at construction.
/// </summary>
public class CardController
{
    public CardIdentity CardIdentity { get; }
    public CardView CardView { get; }

    public CardController(CardIdentity cardIdentity, CardView cardView)
    {
        CardIdentity = cardIdentity;
        CardView = cardView;
    }
}
