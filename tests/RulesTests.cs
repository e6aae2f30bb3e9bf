/*
 * Checks the blackjack rules on their own: hand totals and ordering, hand status for player and
 * dealer, settling one player hand against the dealer's, and the deck's draw and discard cycle.
 * Every hand comes from the Hand helper, so suit plays no part in any check. No test shares state
 * with another.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Deals every value as a heart, so repeated values give equal card identities; Hand(Ace, Ace,
    /// Nine) holds two identical aces.
    /// </summary>
    private static HandModel Hand(params Value[] values)
    {
        var hand = new HandModel();
        foreach (var value in values)
        {
            hand.AddCard(new CardIdentity { Suit = Suit.Hearts, Value = value });
        }
        return hand;
    }

    [Fact]
    public void HandTotalsCountOneAceHighWhileItFits()
    {
        var aceSix = Hand(Value.Ace, Value.Six);
        // Totals are listed low to high: ace as 1 gives 1 + 6 = 7, ace as 11 gives 17, and the
        // best total is the higher one that fits.
        Assert.Equal(new[] { 7, 17 }, aceSix.GetPotentialTotals());
        Assert.Equal(17, aceSix.GetBestTotal());
        // Only one ace may count high: 1 + 1 + 9 = 11 and 11 + 1 + 9 = 21; both high would be 31,
        // which is not listed.
        Assert.Equal(new[] { 11, 21 }, Hand(Value.Ace, Value.Ace, Value.Nine).GetPotentialTotals());
        // With no ace there is one total, and it is kept even above 21.
        Assert.Equal(new[] { 24 }, Hand(Value.Ten, Value.Nine, Value.Five).GetPotentialTotals());
        // The 19 hand ranks below the bust 24, so ordering alone does not penalise a bust.
        Assert.True(Hand(Value.Ten, Value.Nine).CompareTo(Hand(Value.Ten, Value.Nine, Value.Five)) < 0);
    }

    [Fact]
    public void EvaluateHandGivesBlackjackOnlyForTwoCardsAndStandsTheDealerAtSeventeen()
    {
        var rules = new StandardRules();
        // The bool selects dealer play: 21 from two cards is Blackjack, 21 from three sevens keeps
        // the player Live.
        Assert.Equal(HandStatus.Blackjack, rules.EvaluateHand(Hand(Value.Ace, Value.King), false));
        Assert.Equal(HandStatus.Live, rules.EvaluateHand(Hand(Value.Seven, Value.Seven, Value.Seven), false));
        Assert.Equal(HandStatus.Bust, rules.EvaluateHand(Hand(Value.Ten, Value.Six, Value.Six), true));
        Assert.Equal(HandStatus.Stand, rules.EvaluateHand(Hand(Value.Ten, Value.Seven), true));
        Assert.Equal(HandStatus.Live, rules.EvaluateHand(Hand(Value.Ten, Value.Six), true));
        Assert.Equal(HandStatus.Live, rules.EvaluateHand(Hand(Value.Ten, Value.Seven), false));
    }

    /// <summary>
    /// Cases: two naturals push; a natural beats 20; a player bust loses even when the dealer busts
    /// too; 12 beats a dealer bust; 20 loses to a dealer natural; 19, 18 and 17 against 18 win,
    /// push and lose.
    /// </summary>
    [Theory]
    [InlineData(new[] { Value.Ace, Value.King }, new[] { Value.Ace, Value.Queen }, HandStatus.Blackjack, TableController.HandResultId.Push)]
    [InlineData(new[] { Value.Ace, Value.King }, new[] { Value.Ten, Value.Queen }, HandStatus.Blackjack, TableController.HandResultId.Blackjack)]
    [InlineData(new[] { Value.Ten, Value.Six, Value.Six }, new[] { Value.Ten, Value.Six, Value.Nine }, HandStatus.Bust, TableController.HandResultId.Lose)]
    [InlineData(new[] { Value.Ten, Value.Two }, new[] { Value.Ten, Value.Six, Value.Nine }, HandStatus.Stand, TableController.HandResultId.Win)]
    [InlineData(new[] { Value.Ten, Value.Queen }, new[] { Value.Ace, Value.Queen }, HandStatus.Stand, TableController.HandResultId.Lose)]
    [InlineData(new[] { Value.Ten, Value.Nine }, new[] { Value.Ten, Value.Eight }, HandStatus.Stand, TableController.HandResultId.Win)]
    [InlineData(new[] { Value.Ten, Value.Eight }, new[] { Value.Ten, Value.Eight }, HandStatus.Stand, TableController.HandResultId.Push)]
    [InlineData(new[] { Value.Ten, Value.Seven }, new[] { Value.Ten, Value.Eight }, HandStatus.Stand, TableController.HandResultId.Lose)]
    public void HandResultSettlesEachOutcome(Value[] player, Value[] dealer, HandStatus playerStatus, TableController.HandResultId expected)
    {
        // The player's status comes from the case rather than from EvaluateHand.
        var result = new TableController.HandResult(new StandardRules(), Hand(player), Hand(dealer), playerStatus);
        Assert.Equal(expected, result.Id);
    }

    [Fact]
    public void DeckDealsFiftyTwoCardsThenOnlyTheDiscardedOnes()
    {
        var deck = new DeckModel();
        var dealt = Enumerable.Range(0, 52).Select(_ => deck.Draw()).ToList();
        Assert.Equal(52, dealt.Distinct().Count());

        // Once all 52 are out, only the 20 discards can come back; they are compared as sets, so
        // their order does not matter.
        var discarded = dealt.Take(20).ToList();
        discarded.ForEach(deck.Discard);
        var redealt = Enumerable.Range(0, 20).Select(_ => deck.Draw()).ToList();
        Assert.Equal(new HashSet<CardIdentity>(discarded), new HashSet<CardIdentity>(redealt));
    }
}
