/*
 * Extends Unity's Button with its own visuals for each state. A child named "Dithering" is shown
 * only while the button is disabled. The label color changes by state, and the label shifts
 * down-right by two units while pressed and returns to its stored rest position otherwise. Awake
 * captures the label and its rest position, which both DoStateTransition and the text setters
 * depend on.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CustomButton : Button
{
    private TextMeshProUGUI _textMesh;
    private Vector2 _textInitialPosition;
    private Vector2 _textOffsetPosition;
    private GameObject _disabledImage;

    protected override void Awake()
    {
        // Needs a direct child named "Dithering". Without it, Find returns null and reading its
        // gameObject throws.
        _disabledImage = transform.Find("Dithering").gameObject;
        base.Awake();
        _textMesh = GetComponentInChildren<TextMeshProUGUI>();
        _textInitialPosition = _textMesh.rectTransform.anchoredPosition;
        // The pressed offset is two units right and two down from the rest position.
        _textOffsetPosition = _textInitialPosition + new Vector2(2f, -2f);
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);
        // Dithering shows only for Disabled. Every other state hides it.
        if (state == SelectionState.Disabled)
        {
            _disabledImage.SetActive(true);
        }
        else
        {
            _disabledImage.SetActive(false);
        }
        
        // The label may not be captured yet if a transition runs before Awake has assigned it, so
        // the color and offset steps are skipped then.
        if (_textMesh == null) return;
        _textMesh.color = GetStateColor(state);
        _textMesh.rectTransform.anchoredPosition = state == SelectionState.Pressed ? _textOffsetPosition : _textInitialPosition;
    }
    
    private Color GetStateColor(SelectionState state)
    {
        switch (state)
        {
            // Normal and Disabled share blue. Every other listed state uses black.
            case SelectionState.Normal:
                return Color.blue;
            case SelectionState.Highlighted:
                return Color.black;
            case SelectionState.Pressed:
                return Color.black;
            case SelectionState.Selected:
                return Color.black;
            case SelectionState.Disabled:
                return Color.blue;
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }

    public void SetText(string text)
    {
        _textMesh.text = text;
    }
    
    /// <summary>
    /// Switches the label between the two fixed captions, overwriting any text set by SetText.
    /// </summary>
    public void SetBustTextOnStandButton(bool bust)
    {
        _textMesh.text = bust ? "Bust" : "Stand";
    }
}
