using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HandModel : IComparable<HandModel>
{
    private readonly List<CardIdentity> _cardIds = new List<CardIdentity>();
    public int Count => _cardIds.Count;

    /// <summary>
    /// The first potential total is always taken, even if it is over 21. A later total replaces it
    /// only if it is higher and at most 21. For Ace+6, {7, 17} gives 17.
    /// </summary>
    public int GetBestTotal()
    {
        var potentialTotals = GetPotentialTotals();
        var bestTotal = 0;
        for (int i = 0; i < potentialTotals.Length; i++) 
        {
            var total = potentialTotals[i];
            if (i == 0 || total > bestTotal && total <= 21)
            {
                bestTotal = total;
            }
        }

        return bestTotal;
    }

    /// <summary>
    /// Index 0 always counts every Ace as 1. A second entry exists only when counting the first Ace
    /// as 11 stays at or under 21. For Ace, Ace, 9: 11 and 11+1+9 = 21, so the result is {11, 21}.
    /// </summary>
    public int[] GetPotentialTotals() //explanation: If Ace is only card, it can be 1 OR 11. If Hand has Ace and Six, possible totals are 7 OR 17.
    {
        var unmodifiedTotal = 0;
        var highestTotal = 0;

        int countOfAces = 0;
        foreach (var card in _cardIds)
        {
            unmodifiedTotal += card.Value.ToInts().First();
            if (card.Value == Value.Ace)
            {
                countOfAces++;
                // Only the first Ace can count as 11, since two Aces at 11 would already be 22.
                highestTotal += countOfAces == 1 ? card.Value.ToInts().Last() : card.Value.ToInts().First();
            }
            else
            {
                highestTotal += card.Value.ToInts().First();
            }
        }

        // When the all-low total already busts, the high variant is higher still, so only the bust
        // total is returned.
        if (countOfAces == 0 || unmodifiedTotal > 21) //Easy shit, just use total with all cards at lowest value (since an Ace can have a value of either 1 OR 11)
        {
            Debug.Log($"1, {unmodifiedTotal}, {highestTotal}");
            return new int[] { unmodifiedTotal };
        }
        
        if (countOfAces == 1) //Only one Ace. Therefore, we can just check the count if the Ace were to have a higher value (as long as such a count is 21/lower)
        {
            if (highestTotal <= 21)
            {
                Debug.Log($"2, {unmodifiedTotal}, {highestTotal}");
                return new[] { unmodifiedTotal, highestTotal };
            }
            Debug.Log($"3, {unmodifiedTotal}, {highestTotal}");
            return new[] { unmodifiedTotal };
        }
        
        if (countOfAces > 1)
        {
            if (highestTotal <= 21)
            {
                Debug.Log($"4, {unmodifiedTotal}, {highestTotal}");
                return new[] { unmodifiedTotal, highestTotal };
            }
            Debug.Log($"5, {unmodifiedTotal}, {highestTotal}");
            return new[] { unmodifiedTotal };
        }
        
        return null;
    }

    public void AddCard(CardIdentity cid)
    {
        _cardIds.Add(cid);
    }

    public void RemoveCard(CardIdentity cid)
    {
        _cardIds.Remove(cid);
    }

    public CardIdentity this[int index] => _cardIds[index];

    public void Clear()
    {
        _cardIds.Clear();
    }

    public int CompareTo(HandModel other)
    {
        // Last() is the highest valid total, and a busted total (over 21) counts as 0, below every
        // hand that stands. The result is negative when this hand is higher, so an ascending sort
        // puts the strongest hand first.
        int total = GetPotentialTotals().Last();
        int otherTotal = other.GetPotentialTotals().Last();
        return (otherTotal > 21 ? 0 : otherTotal) - (total > 21 ? 0 : total);
    }
}
