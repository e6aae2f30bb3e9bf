using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This intermediary is a middle-man between the visual objects and the game functions.
/// This allows the game logic to not have to be concerned with exact sequencing of animations and events.
/// </summary>
public class AnimationDirector : MonoBehaviour
{
    [SerializeField] private DealerAvatar _dealerAvatar;
    [SerializeField] private ResultsText _resultsText;
    [SerializeField] private GameObject _hiddenDuringIntroContainer;

    /// <summary>
    /// The callback fires only after the walk-in, both speech bubbles and the transformation have
    /// finished.
    /// </summary>
    public void PlayDealerIntro(int dealerIndex, System.Action onComplete)
    {
        _dealerAvatar.PlayIntroAnimation(dealerIndex, onComplete);
    }
    
    public void PlayDealerDeath(System.Action onComplete)
    {
        _dealerAvatar.PlayDeathAnimation(onComplete);
    }
    
    public void ShowResultsText(string text, float duration)
    {
        _resultsText.ShowText(text, duration);
    }
    
    /// <summary>
    /// The argument is inverted: true deactivates the container.
    /// </summary>
    public void HideElementsForIntro(bool hidden)
    {
        _hiddenDuringIntroContainer.SetActive(!hidden);
    }

    /// <summary>
    /// This parks the dealer off-screen at x = -10 until an intro plays.
    /// </summary>
    public void InitializeAvatar()
    {
        _dealerAvatar.Initialize();
    }
}
