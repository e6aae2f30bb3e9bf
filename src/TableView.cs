using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enum to represent the status of a hand in a blackjack game.
/// </summary>
public enum HandStatus
{
    Undefined,
    Live,
    Stand,
    Blackjack,
    Bust,
}

/// <summary>
/// Enum to represent the suits of playing cards.
/// </summary>
public enum Suit
{
    Undefined,
    Spades,
    Clubs,
    Hearts,
    Diamonds,
}

/// <summary>
/// Enum to represent the values of playing cards, from Ace to King.
/// </summary>
public enum Value
{
    Undefined,
    Ace,
    Two,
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
}

/// <summary>
/// View class for the blackjack table.
/// </summary>
public class TableView : MonoBehaviour, IGameView
{
    [SerializeField]
    private HandView dealerHandView;

    [SerializeField]
    private HandView playerHandView;

    [SerializeField]
    private HandView sleeveView;

    [SerializeField]
    private CustomButton hitButton;

    [SerializeField]
    private CustomButton standButton;

    [SerializeField]
    private NumberTextAnimator _dealerChipText;

    [SerializeField]
    private NumberTextAnimator _playerChipText;

    /// <summary>
    /// A new single element list is built on every access.
    /// </summary>
    public List<IHandView> PlayerHandViews => new List<IHandView>() { playerHandView };
    public IHandView DealerHandView => dealerHandView;
    public IHandView SleeveView => sleeveView;
    public event Action HitRequested;
    public event Action StandRequested;

    public void Initialize()
    {
        // Listeners are lambdas, so Deinitialize must remove all of them rather than one by one.
        hitButton.onClick.AddListener(() => HitRequested?.Invoke());
        standButton.onClick.AddListener(() => StandRequested?.Invoke());
    }

    public void Deinitialize()
    {
        hitButton.onClick.RemoveAllListeners();
        standButton.onClick.RemoveAllListeners();
    }

    public void UpdateDealerChipText(int newAmount, bool tween)
    {
        _dealerChipText.UpdateValue(newAmount, tween);
    }

    public void UpdatePlayerChipText(int newAmount, bool tween)
    {
        _playerChipText.UpdateValue(newAmount, tween);
    }

    public void SetHitButtonEnabled(bool enabled)
    {
        hitButton.interactable = enabled;
    }

    public void SetBustTextOnStandButton(bool bust)
    {
        standButton.SetText(bust ? "Bust" : "Stand");
    }

    public void ResetAll()
    {
        // Only the sleeve is emptied here; player and dealer hands are cleared by
        // TableController.Cleanup.
        sleeveView.RemoveAllCards();
    }
}
