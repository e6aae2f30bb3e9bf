/*
 * Scores a hand from its best total against fixed thresholds: 21 in exactly two cards is
 * Blackjack, 22 or more is Bust, and a dealer hand above 16 is Stand; any other hand is Live.
 */
using UnityEngine;

/// <summary>
/// Class to represent the rules of a blackjack game.
/// </summary>
public class StandardRules : ITableRules
{
    public int DealerHitsOn => 16;
    public int DealerHitsOnSoft => 17;
    public int Blackjack => 21;
    public int Bust => 22;
    public int NumCardsInBlackjack => 2;

    public HandStatus EvaluateHand(HandModel handModel, bool asDealer)
    {
        int correctTotal = handModel.GetBestTotal();

        if (correctTotal == Blackjack && handModel.Count == NumCardsInBlackjack)
        {
            return HandStatus.Blackjack;
        }

        if (correctTotal < Bust)
        {
            // A player hand at 17 stays Live, because only dealer hands stand automatically.
            if (asDealer && correctTotal > DealerHitsOn)
            {
                return HandStatus.Stand;
            }

            return HandStatus.Live;
        }
        else
        {
            return HandStatus.Bust;
        }
    }
}
