using DG.Tweening;
using UnityEngine;

/// <summary>
/// Animates a number in a TextMeshProUGUI component, allowing for smooth transitions between values.
/// </summary>
public class NumberTextAnimator : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshProUGUI _textMesh;

    private float currentValue;
    private Tweener _tweener;

    public void UpdateValue(int newValue, bool animate)
    {
        // Kill any running tween first so it cannot overwrite the value set here on a later
        // frame.
        _tweener?.Kill();
        if (animate)
        {
            // The new tween starts from wherever currentValue currently is.
            _tweener = DOTween.To(() => currentValue, x => currentValue = x, newValue, 1f)
                .OnUpdate(UpdateText);
        }
        else
        {
            _tweener = null;
            currentValue = newValue;
            UpdateText();
        }
    }

    private void UpdateText()
    {
        // "N0" adds group separators and rounds the float to a whole number, e.g. 1234.6 shows as
        // "1,235".
        _textMesh.text = currentValue.ToString("N0");
    }
}
