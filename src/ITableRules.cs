/// <summary>
/// Interface for the rules of a blackjack game.
/// </summary>
public interface ITableRules
{
    /// <summary>
    /// The dealer hits at or below this total.
    /// </summary>
    int DealerHitsOn { get; }
    int DealerHitsOnSoft { get; }
    int Blackjack { get; }
    int Bust { get; }
    int NumCardsInBlackjack { get; }
    HandStatus EvaluateHand(HandModel handModel, bool asDealer);
}
