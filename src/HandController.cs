using System;

/// <summary>
/// Every change goes to the model first, then the view, then the displayed total is recomputed from
/// the model.
/// </summary>
public class HandController : IComparable<HandController> //controls logic of a single hand (i.e. a hand of cards for either the player or dealer, since there is no dealer vs. dealer in this game)
{
    public HandModel Model { get; }
    private IHandView _view;

    /// <summary>
    /// This forwards subscriptions straight to the view's event. The controller keeps no handler
    /// list of its own.
    /// </summary>
    public event Action<CardView> OnCardClicked
    {
        add => _view.OnCardClicked += value;
        remove => _view.OnCardClicked -= value;
    }

    public HandController(HandModel model, IHandView view)
    {
        Model = model;
        _view = view;
    }
    
    public CardIdentity this[int index] => Model[index];

    public void AddCard(CardIdentity card, bool faceUp)
    {
        Model.AddCard(card);
        _view.AddCard(card, faceUp);
        _view.UpdateTotal(Model.GetPotentialTotals());
    }

    public void RemoveCard(CardIdentity card)
    {
        Model.RemoveCard(card);
        _view.RemoveCard(card);
        _view.UpdateTotal(Model.GetPotentialTotals());
    }

    public void Clear()
    {
        Model.Clear();
        _view.Clear();
        _view.UpdateTotal(Model.GetPotentialTotals());
    }

    public int CompareTo(HandController other)
    {
        // This delegates to HandModel, which orders the higher hand first.
        return Model.CompareTo(other.Model);
    }

    public void Reveal()
    { 
        _view.SetTotalShowing(true);
        _view.RevealAllCards();
    }

    public void Conceal()
    {
        _view.SetTotalShowing(false);
    }
}
