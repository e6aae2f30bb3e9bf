/*
 * Shows one hand as CardView instances made from a prefab and offset by index. Card clicks are
 * passed outward through its own event. The _cards list stays in step with the spawned objects:
 * each add subscribes to the card's click and relays it, and each removal unsubscribes and
 * destroys the card. The total text shows every potential total at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Hand is like a pile of cards, so hands do have a visual component,
/// unlike decks that really don't need much to represent them visually.
/// </summary>
public class HandView : MonoBehaviour, IHandView
{
    [SerializeField] private CardView cardViewPrefab;
    [SerializeField] private TextMeshProUGUI totalText;
    [SerializeField] private Vector2Int cardLayoutOffset = new Vector2Int(18, -8);
    
    [SerializeField] private RectTransform cardContainer;
    private RectTransform _rectTransform;
    
    private readonly List<CardView> _cards = new List<CardView>();
    
    public event Action<CardView> OnCardClicked;
    public CardView GetCardAt(int index) => _cards[index];

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    public void AddCard(CardIdentity cid, bool faceUp)
    {
        // Falls back to this object's own transform when no container is assigned.
        Transform container = cardContainer == null ? transform : cardContainer;
        var cardView = Instantiate(cardViewPrefab, container, false);
        cardView.SetIdentity(cid);
        cardView.SetFaceUp(faceUp);
        cardView.OnClicked += CardClicked;
        _cards.Add(cardView);
        UpdateCardLayout();
    }

    private void UpdateCardLayout()
    {
        for (var i = 0; i < _cards.Count; i++)
        {
            // Each card shifts by the offset times its index. With (18, -8), the third card (i =
            // 2) sits at (36, -16).
            _cards[i].RectTransform.anchoredPosition = i * (Vector2)cardLayoutOffset;
        }
    }

    private void CardClicked(CardView cardView)
    {
        OnCardClicked?.Invoke(cardView);
    }

    public void RemoveCard(CardIdentity cid)
    {
        // Removes the first card view whose identity equals the given one.
        RemoveCard(_cards.FirstOrDefault(c => c.Identity.Equals(cid)));
    }

    public void RemoveAllCards()
    {
        // Iterates backwards because RemoveCard takes entries out of _cards.
        for (var i = _cards.Count - 1; i >= 0; i--)
        {
            RemoveCard(_cards[i]);
        }
    }

    private void RemoveCard(CardView cardView)
    {
        cardView.OnClicked -= CardClicked;
        // Unsubscribes first so a destroyed card no longer raises clicks here.
        Destroy(cardView.gameObject);
        _cards.Remove(cardView);
    }

    public void SetTotalShowing(bool showing)
    {
        totalText.gameObject.SetActive(showing);
    }

    public void RevealAllCards()
    {
        foreach (var cardView in _cards)
        {
            cardView.SetFaceUp(true);
        }
    }

    public void Clear()
    {
        for (var i = _cards.Count - 1; i >= 0; i--)
        {
            RemoveCard(_cards[i]);
        }
    }

    public void UpdateTotal(int[] totals)
    {
        // For example, totals {7, 17} show as "7 | 17".
        totalText.text = string.Join(" | ", totals);
    }
}
