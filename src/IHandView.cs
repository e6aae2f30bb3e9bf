using System;
using UnityEngine;

/// <summary>
/// Interface for the hand view in a game of blackjack.
/// </summary>
public interface IHandView
{
    /// <summary>
    /// Face down cards stay hidden until RevealAllCards is called.
    /// </summary>
    void AddCard(CardIdentity cid, bool faceUp);
    void UpdateTotal(int[] totals);
    void SetTotalShowing(bool showing);
    void Clear();
    event Action<CardView> OnCardClicked;
    CardView GetCardAt(int index);
    /// <summary>
    /// Cards are looked up by identity, so a hand is assumed to hold no duplicate identities.
    /// </summary>
    void RemoveCard(CardIdentity cid);
    void RevealAllCards();
}
