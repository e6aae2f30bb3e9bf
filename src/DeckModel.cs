using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class DeckModel
{
    // 52 definitions of card identities representing all possible cards
    private CardIdentity[] _deckDefinition = new CardIdentity[52];

    // a shuffled, queued deck
    private Queue<CardIdentity> _deck;

    // The Discard Pile approximates an intelligent dealer. Whenever it's time to play another
    // hand, we shuffle the discard pile to play more. This means that we don't have to re-create
    // a card every hand, causing a lot of memory creation on the heap.
    private Stack<CardIdentity> _discard = new();

    public int Count => _deck.Count;

    public DeckModel()
    {
        GenerateDeckDefinition();
    }

    private void GenerateDeckDefinition()
    {
        var cardIndex = 0;

        var suits = (Suit[])Enum.GetValues(typeof(Suit));
        var values = (Value[])Enum.GetValues(typeof(Value));
        
        foreach (var suit in suits)
        {
            if (suit == Suit.Undefined) continue;
            
            foreach (var value in values)
            {
                if (value == Value.Undefined) continue;
                
                _deckDefinition[cardIndex] = new CardIdentity
                {
                    Suit = suit,
                    Value = value
                };
                cardIndex++;
            }
        }
    }

    void Shuffle()
    {
        // The discard pile, when it has cards, replaces the full deck, so only discarded cards
        // come back; cards still in play are never duplicated.
        var list = _discard.Count > 0 ? new List<CardIdentity>(_discard) : new List<CardIdentity>(_deckDefinition);
        _discard.Clear();
        _deck = new Queue<CardIdentity>();

        while(list.Count > 0)
        {
            // Picking a random remaining card each step gives an unbiased shuffle; RemoveAt makes
            // it quadratic in deck size.
            var index = Random.Range(0, list.Count);
            var item = list[index];
            list.RemoveAt(index);
            _deck.Enqueue(item);
        }
    }

    public CardIdentity Draw()
    {
        // The first draw and every draw from an empty deck reshuffle; if the discard pile is also
        // empty, a full 52-card deck is rebuilt.
        if (_deck == null || _deck.Count == 0)
        {
            Shuffle();
        }
        
        return _deck.Dequeue();
    }

    public void Discard(CardIdentity cid)
    {
        _discard.Push(cid);
    }
}
