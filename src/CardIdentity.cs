/*
 * Turns a card's suit and value into display text, colors and point values, and defines the small
 * suit-plus-value struct that identifies a card. The extension methods are pure switches over the
 * enums. Any enum value they don't list throws ArgumentOutOfRangeException instead of returning a
 * fallback. The struct compares and hashes by its two fields, so equal cards match in collections.
 */
using System;

public static class CardIdentityExtensions
{
    /// <summary>
    /// Hex RGB strings returned by GetDisplayColor: hearts and diamonds get the red one, everything
    /// else the dark grey.
    /// </summary>
    private const string Red = "#AA0000";
    private const string Black = "#303030";

    public static string GetDisplaySymbol(this Suit suit)
    {
        switch (suit)
        {
            case Suit.Undefined:
                return "?";
            case Suit.Spades:
                return "♠";
            case Suit.Clubs:
                return "♣";
            case Suit.Hearts:
                return "♥";
            case Suit.Diamonds:
                return "♦";
            default:
                throw new ArgumentOutOfRangeException(nameof(suit), suit, null);
        }        
    }

    public static string GetDisplayColor(this Suit suit)
    {
        switch (suit)
        {
            // Undefined shares the black color, so a blank card renders without throwing.
            case Suit.Undefined:
                return Black;
            case Suit.Spades:
                return Black;
            case Suit.Clubs:
                return Black;
            case Suit.Hearts:
                return Red;
            case Suit.Diamonds:
                return Red;
            default:
                throw new ArgumentOutOfRangeException(nameof(suit), suit, null);
        }
    }

    /// <summary>
    /// Every result is one character except Ten, which gives "10".
    /// </summary>
    public static string GetDisplayValue(this Value value)
    {
        switch (value)
        {
            case Value.Undefined:
                // Undefined shows "0" instead of throwing.
                return "0";
            case Value.Ace:
                return "A";
            case Value.Two:
                return "2";
            case Value.Three:
                return "3";
            case Value.Four:
                return "4";
            case Value.Five:
                return "5";
            case Value.Six:
                return "6";
            case Value.Seven:
                return "7";
            case Value.Eight:
                return "8";
            case Value.Nine:
                return "9";
            case Value.Ten:
                    return "10";
            case Value.Jack:
                return "J";
            case Value.Queen:
                return "Q";
            case Value.King:
                return "K";
            default:
                throw new ArgumentOutOfRangeException(nameof(value), value, null);
        }
    }

    /// <summary>
    /// Returns every point value a card can count for, as a new array on each call.
    /// </summary>
    public static int[] ToInts(this Value value)
    {
        switch (value)
        {
            case Value.Undefined:
                return new int[] { 0 };
            case Value.Ace:
                // Ace is the only value with two candidates (1 or 11), so it is the only case
                // returning more than one element.
                return new int[] { 1, 11 };
            case Value.Two:
                return new int[] { 2 };
            case Value.Three:
                return new int[] { 3 };
            case Value.Four:
                return new int[] { 4 };
            case Value.Five:
                return new int[] { 5 };
            case Value.Six:
                return new int[] { 6 };
            case Value.Seven:
                return new int[] { 7 };
            case Value.Eight:
                return new int[] { 8 };
            case Value.Nine:
                return new int[] { 9 };
            case Value.Ten:
                return new int[] { 10 };
            // Jack, Queen and King all count the same as Ten.
            case Value.Jack:
                return new int[] { 10 };
            case Value.Queen:
                return new int[] { 10 };
            case Value.King:
                return new int[] { 10 };
            default:
                throw new ArgumentOutOfRangeException(nameof(value), value, null);
        }
    }
}

/// <summary>
/// A mutable value type. Copies are independent, so changing a field on a copy leaves the original
/// unchanged.
/// </summary>
public struct CardIdentity
{
    public Suit Suit;
    public Value Value;

    /// <summary>
    /// True only when both fields are set, so a card with one Undefined field counts as
    /// uninitialized.
    /// </summary>
    public bool IsInitialized => Suit != Suit.Undefined && Value != Value.Undefined;
    public string DisplayText => Value.GetDisplayValue();
    /// <summary>
    /// Uses the enum member names, so an ace of spades prints "Ace of Spades".
    /// </summary>
    public override string ToString() => $"{Value} of {Suit}";

    // equals and gethashcode implementation so we don't accidentally get memory comparisons in 
    // equality statements (which won't always be correct on a value type)
    public bool Equals(CardIdentity other)
    {
        return Suit == other.Suit && Value == other.Value;
    }

    /// <summary>
    /// Hashes the same two fields Equals compares, so cards that are equal always hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Suit, Value);
    }
}
