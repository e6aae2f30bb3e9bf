/*
 * Declares what the table view must supply: hand views for the player, dealer and sleeve, events
 * for hit and stand requests, chip counter updates, and the hit and stand button states.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Interface for the view of a blackjack game.
/// </summary>
public interface IGameView
{
    void Initialize();
    void Deinitialize();

    List<IHandView> PlayerHandViews { get; }
    IHandView DealerHandView { get; }
    IHandView SleeveView { get; }
    event Action HitRequested;
    event Action StandRequested;
    void UpdateDealerChipText(int newAmount, bool tween);
    void UpdatePlayerChipText(int newAmount, bool tween);
    void SetHitButtonEnabled(bool enabled);
    void SetBustTextOnStandButton(bool bust);
    void ResetAll();
}
