/*
 * Drives the dealer character's intro and death sequences with DOTween moves and coroutines. Both
 * sequences end in a caller's callback. Awake records the scene position, which each intro resets
 * to before walking the avatar in from x = -10 while a bob runs alongside. When the walk ends, a
 * timed sequence runs: speech bubble, flicker between the normal and transformed sprites, second
 * bubble. The death sequence shows a final line, then raises the avatar while shaking it sideways.
 * The dialogue and sprites come from the profile chosen by the last intro.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class DealerAvatar : MonoBehaviour
{
    [SerializeField] private DealerProfile[] dealerProfiles;
    [SerializeField] private SpriteRenderer spriteNormal;
    [SerializeField] private SpriteRenderer spriteTransformed;
    [SerializeField] private GameObject speechBubble;
    [SerializeField] private TextMeshProUGUI speechBubbleText;

    private DealerProfile _currentProfile;
    // const values to make certain motions pixel-perfect
    private const float PixelSize = 1f / 36f;
    
    /// <summary>
    /// Captured in Awake so each intro starts from the scene-placed height and depth, whatever
    /// moved the avatar before.
    /// </summary>
    private Vector3 startingPosition;
    
    private void Awake()
    {
        speechBubble.SetActive(false);
        startingPosition = transform.position;
    }

    /// <summary>
    /// Parks the avatar at the same x the intro starts from, keeping its current y and z.
    /// </summary>
    public void Initialize()
    {
        var pos = transform.position;
        pos.x = -10;
        transform.position = pos;
    }

    private void SetDealer(int index)
    {
        // The index wraps modulo 8. For example, index 10 picks profile 2, so the array needs at
        // least 8 entries.
        index %= 8;
        _currentProfile = dealerProfiles[index];
        spriteNormal.sprite = _currentProfile.NormalSprite;
        spriteTransformed.sprite = _currentProfile.TransformedSprite;
    }

    public void PlayIntroAnimation(int dealerIndex, System.Action onComplete)
    {
        var animTransform = transform;
        animTransform.position = startingPosition;

        SetDealer(dealerIndex);

        float duration = 3f;
        
        SetSpriteState(false);
        // The bob changes only y while DOMoveX tweens only x, so the two run together without
        // overwriting each other.
        StartCoroutine(BobbingAnimation(duration));
        Vector3 pos = animTransform.position;
        pos.x = -10;
        animTransform.position = pos;
        animTransform.DOMoveX(0, duration).SetEase(Ease.Linear).OnComplete(() =>
        {
            // The transformation starts only once the walk-in tween has finished.
            StartCoroutine(PlayTransformation(onComplete));
        });
    }

    private IEnumerator PlayTransformation(System.Action onComplete)
    {
        // wait a bit
        var readingDelay = 5f;
        ShowSpeechBubble(0);
        yield return new WaitForSeconds(readingDelay);
        HideSpeechBubble();
        yield return new WaitForSeconds(0.5f);
        
        // PLAY an animation that makes the transition from normal to transformed
        // REPR this with a jump cut from normal -> transformed ... 9 times
        for (int i = 0; i < 9; i++)
        {
            // Even steps show the transformed sprite. With 9 steps (0 to 8) the flicker lasts 0.9
            // s and ends on the transformed sprite.
            SetSpriteState(i % 2 == 0);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.5f);
        
        // Play a dialog (speech bubble) dialog over the avatar / transformed sprite
        ShowSpeechBubble(1);
        yield return new WaitForSeconds(readingDelay);
        HideSpeechBubble();
        
        // Called about 11.9 s after arrival: 5 + 0.5 + 0.9 + 0.5 + 5 seconds of waits.
        onComplete?.Invoke();
    }
    
    private IEnumerator BobbingAnimation(float duration)
    {
        var animTransform = transform;

        var initialY = transform.position.y;
        var downY = initialY - 2 * PixelSize;

        var loops = 4;
        // Each half-cycle waits 3 / 4 / 2 = 0.375 s. Eight waits add up to the 3 s walk, so the
        // bob ends back at the starting y.
        var waitCycleTime = new WaitForSeconds(duration / loops / 2);
        for (int i = 0; i < loops; i++)
        {
            var pos = animTransform.position; 
            pos.y = downY;
            animTransform.position = pos;
            yield return waitCycleTime;
            pos = animTransform.position;
            pos.y = initialY;
            animTransform.position = pos;
            yield return waitCycleTime;
        }
    }
    
    private void SetSpriteState(bool transformed)
    {
        spriteNormal.enabled = !transformed;
        spriteTransformed.enabled = transformed;
    }
    
    private void ShowSpeechBubble(int dialogIndex)
    {
        // An index other than 0, 1 or 2 leaves the text empty, so the bubble shows blank.
        var dialogText = "";
        switch (dialogIndex)
        {
            case 0:
                dialogText = _currentProfile.Dialogue1;
                break;
            case 1:
                dialogText = _currentProfile.Dialogue2;
                break;
            case 2:
                dialogText = _currentProfile.DialogueDeath;
                break;
        }
        speechBubbleText.text = dialogText;
        speechBubble.SetActive(true);
        // The text object is toggled separately from the bubble, so both must be switched on to
        // show the line.
        speechBubbleText.gameObject.SetActive(true);
    }
    
    private void HideSpeechBubble()
    {
        speechBubble.SetActive(false);
        speechBubbleText.gameObject.SetActive(false);
    }

    public void PlayDeathAnimation(System.Action onComplete)
    {
        StartCoroutine(DeathAnimation(onComplete));
    }

    private IEnumerator DeathAnimation(System.Action onComplete)
    {
        var animTransform = transform;
        const float readTime = 5f;
        ShowSpeechBubble(2);
        yield return new WaitForSeconds(readTime);
        HideSpeechBubble();

        // The 4 s rise to y = 1.5 is not awaited. It runs during the shake loop below, which only
        // writes x.
        transform.DOMoveY(1.5f, 4f).SetEase(Ease.Linear);

        var initialX = animTransform.position.x;
        // The shake moves x by 2 * PixelSize = 2/36 units and back.
        var offsetX = initialX + 2f * PixelSize;
        var loops = 50;
        const float shortPause = 0.05f;
        var waitCycleTime = new WaitForSeconds(shortPause);
        for (int i = 0; i < loops; i++)
        {
            var pos = animTransform.position; 
            pos.x = offsetX;
            animTransform.position = pos;
            yield return waitCycleTime;
            pos = animTransform.position;
            pos.x = initialX;
            animTransform.position = pos;
            yield return waitCycleTime;
        }
        // 50 loops of two 0.05 s waits make a 5 s shake, so the callback fires about 10 s after
        // the death line appears.
        onComplete?.Invoke();
    }
}
