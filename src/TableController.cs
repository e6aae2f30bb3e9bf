using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to represent a physical blackjack table.
/// </summary>
public class TableController
{
    private GameModel _model;
    private IGameView _view;

    private HandController _playerHand;
    private HandController _dealerHand;
    private HandController _sleeveHand;
    private HandStatus _playerHandStatus;
    public HandController PlayerHand => _playerHand;
    public HandController DealerHand => _dealerHand;
    public HandStatus PlayerHandStatus => _playerHandStatus;
    public HandStatus DealerHandStatus => _rules.EvaluateHand(_dealerHand.Model, true);

    /// <summary>
    /// Event to notify any subscribers of the current hand's status.
    /// </summary>
    public Action<HandStatus> OnHandStatusChanged;

    private ITableRules _rules = new StandardRules();
    private List<CardIdentity> _cardsInPlay = new List<CardIdentity>();

    /// <summary>
    /// Constructor for the TableController class, initializes the table with the provided model and view.
    /// </summary>
    /// <param name="gameModel"></param>
    /// <param name="tableView"></param>
    public TableController(GameModel gameModel, IGameView tableView)
    {
        _model = gameModel;
        _view = tableView;
        _view.Initialize();

        //set up the hand controllers and views
        _dealerHand = new HandController(_model.DealerHandModel, _view.DealerHandView);
        // Only the first player hand is used; the table plays a single hand.
        _playerHand = new HandController(_model.PlayerHandModels[0], _view.PlayerHandViews[0]);
        _sleeveHand = new HandController(_model.SleeveModel, _view.SleeveView);

        //initialize the table state
        _dealerHand.Conceal();
    }

    public void Deal()
    {
        //make sure the hole card is concealed
        _dealerHand.Conceal();

        //deal a card to the sleeve if it's empty
        if (_sleeveHand.Model.Count == 0)
        {
            // The sleeve keeps its card between rounds and is only refilled when empty, because
            // Cleanup never clears it.
            DealCard(_sleeveHand, true);
        }
        
        //deal cards to the player and dealers
        DealCard(_playerHand, true);
        // Dealer's first card is the face-down hole card; the deal alternates player and dealer as
        // at a real table.
        DealCard(_dealerHand, false);
        DealCard(_playerHand, true);
        DealCard(_dealerHand, true);

        //evaluate their initial cards
        EvaluatePlayerHand();
    }

    private void DealCard(HandController handController, bool faceUp)
    {
        //draw a card and track it in case we end the round.
        //if we do, we can discard the card before deleting the hand controller.
        CardIdentity drawnCard = _model.Deck.Draw();
        // Every drawn card is recorded so Cleanup can return it to the deck, wherever it ends up
        // after a sleeve swap.
        _cardsInPlay.Add(drawnCard);

        //put the next card in the hand controller
        handController.AddCard(drawnCard, faceUp);
    }

    public void Cleanup()
    {
        _playerHand.Clear();
        _dealerHand.Clear();
        // Conceal again after clearing so the next deal starts with the hole card hidden.
        _dealerHand.Conceal();
        // The sleeve keeps its card between rounds, so that card stays in play and out of the
        // discard pile until a swap brings it into a hand.
        CardIdentity sleeveCard = _sleeveHand[0];
        _cardsInPlay.Remove(sleeveCard);
        foreach (CardIdentity card in _cardsInPlay)
        {
            _model.Deck.Discard(card);
        }
        _cardsInPlay.Clear();
        _cardsInPlay.Add(sleeveCard);
    }

    public void AddInputListeners()
    {
        Debug.Log("AddInputListeners");
        _view.HitRequested += OnHitRequested;
        _view.StandRequested += OnStandRequested;
        // Clicking any card in the player's hand swaps it with the sleeve card.
        _playerHand.OnCardClicked += OnSleeveRequested;
    }

    public void RemoveInputListeners()
    {
        _view.HitRequested -= OnHitRequested;
        _view.StandRequested -= OnStandRequested;
        _playerHand.OnCardClicked -= OnSleeveRequested;
    }

    private void OnHitRequested()
    {
        //add another card to the player's hand
        DealCard(_playerHand, true);

        //check the player's hand for bust/blackjack
        EvaluatePlayerHand();
    }

    private void EvaluatePlayerHand()
    {
        //evaluate the player's hand to see if they've busted
        _playerHandStatus = _rules.EvaluateHand(_playerHand.Model, false);

        //if they have busted or have blackjack, disable the hit button
        bool shouldEnable = _playerHandStatus != HandStatus.Bust && _playerHandStatus != HandStatus.Blackjack;

        //if the first potential total in their hand is 21 or more, disable the hit button
        int[] potentialTotals = _playerHand.Model.GetPotentialTotals();
        // The first potential total is checked separately because a hand of 21 made with more than
        // two cards is still Live, yet hitting further could only bust.
        shouldEnable = shouldEnable && potentialTotals[0] < _rules.Blackjack;

        _view.SetHitButtonEnabled(shouldEnable);

        //change the text of the stand button to "Bust" if the player has busted
        _view.SetBustTextOnStandButton(_playerHandStatus == HandStatus.Bust);
    }

    private void OnStandRequested()
    {
        //since we could have arrived here without hitting on 21, evaluate the player's hand again
        EvaluatePlayerHand();

        //the player's turn is over, so the hand status is no longer live, it should be stand.
        //it could also already be bust or blackjack, and both of those are considered "stand" for the dealer
        if (_playerHandStatus == HandStatus.Live)
        {
            // Bust and Blackjack are left as they are because HandResult scores them before
            // comparing totals.
            _playerHandStatus = HandStatus.Stand;
        }

        OnHandStatusChanged?.Invoke(_playerHandStatus);
    }

    private void OnSleeveRequested(CardView cardView)
    {
        SleeveSwap(cardView);
    }

    private void SleeveSwap(CardView cardView)
    {
        Debug.Log($"Clicked {cardView.Identity}");

        //get the sleeve card so we can put it in the player's hand
        CardIdentity sleeveCard = _sleeveHand[0];

        //remove clicked card from the player's hand. will remove the view in the deck, too
        _playerHand.RemoveCard(cardView.Identity);

        //put the clicked card into the sleeve. will create a new card view
        _sleeveHand.AddCard(cardView.Identity, true);

        //remove the sleeve card. will remove the view in the sleeve, too
        _sleeveHand.RemoveCard(sleeveCard);

        //put the sleeve card in the player's hand
        _playerHand.AddCard(sleeveCard, true);

        // A swap can change the total, so bust or blackjack state and the buttons are recomputed.
        EvaluatePlayerHand();
    }

    public IEnumerator DealerPlay()
    {
        _dealerHand.Reveal();

        // EvaluateHand as dealer already returns Stand above DealerHitsOn, so the loop only runs
        // while the dealer must hit.
        HandStatus dealerHandStatus = _rules.EvaluateHand(_dealerHand.Model, true);
        while (dealerHandStatus == HandStatus.Live)
        {
            // Pause between dealer draws so each card is visible as it arrives.
            yield return new WaitForSeconds(0.5f);

            // if dealer is at or below the hit threshold, hit. otherwise, stand
            if (_dealerHand.Model.GetBestTotal() <= _rules.DealerHitsOn)
            {
                DealCard(_dealerHand, true);
                dealerHandStatus = _rules.EvaluateHand(_dealerHand.Model, true);
            }
            else
            {
                dealerHandStatus = HandStatus.Stand;
            }
        }

        OnHandStatusChanged?.Invoke(dealerHandStatus);
    }

    public enum HandResultId
    {
        Undefined,
        Lose,
        Push,
        Win,
        Blackjack,
    }

    public struct HandResult
    {
        public HandResultId Id;

        public HandResult(ITableRules rules, HandModel playerHand, HandModel dealerHand, HandStatus playerHandStatus)
        {
            //get the dealer's hand status
            HandStatus dealerHandStatus = rules.EvaluateHand(dealerHand, true);

            //compare the two hands for a line up descendin from 21
            int delta = playerHand.CompareTo(dealerHand);

            // Arm order matters: player blackjack and bust are settled before dealer bust, so a
            // busted player loses even if the dealer also busts.
            Id = playerHandStatus switch
            {
                HandStatus.Blackjack when dealerHandStatus == HandStatus.Blackjack => HandResultId.Push,
                HandStatus.Blackjack => HandResultId.Blackjack,
                HandStatus.Bust => HandResultId.Lose,
                _ when dealerHandStatus == HandStatus.Bust => HandResultId.Win,
                HandStatus.Stand => dealerHandStatus switch
                {
                    HandStatus.Blackjack => HandResultId.Lose,
                    HandStatus.Stand when delta < 0 => HandResultId.Win,
                    HandStatus.Stand when delta == 0 => HandResultId.Push,
                    HandStatus.Stand => HandResultId.Lose,
                    _ => throw new System.ArgumentOutOfRangeException(
                            $"Cannot determine result for hands with statuses {playerHandStatus} and {dealerHandStatus} and delta {delta}"),
                },
                _ => throw new System.ArgumentOutOfRangeException(
                        $"Cannot determine result for hands with statuses {playerHandStatus} and {dealerHandStatus} and delta {delta}"),
            };
        }
    }

    public List<HandResult> GetRoundResults()
    {
        //compare the player's hand to the dealer's hand, or mark as bust or blackjack

        //the situations are:
        //player blackjack, dealer blackjack, push
        //player blackjack, dealer not blackjack, player wins with blackjack
        //player bust, player loses
        //player not bust, dealer bust, player wins
        //player stands, dealer blackjack, player loses
        //player stands, dealer stands, compare the hands

        List<HandResult> results = new List<HandResult>();

        // One result per player hand; the list form allows for several hands although only one
        // exists.
        HandResult playerResult = new HandResult(_rules, _playerHand.Model, _dealerHand.Model, _playerHandStatus);
        results.Add(playerResult);

        return results;
    }

    public void UpdateChipCounters(bool animate)
    {
        _view.UpdatePlayerChipText(_model.PlayerChips, animate);
        _view.UpdateDealerChipText(_model.DealerChips, animate);
    }
}
