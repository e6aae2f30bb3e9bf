using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Class to manage text for displaying results before returning to the main menu after a game.
/// </summary>
public class ResultsText : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI[] _textMeshes;

    [SerializeField]
    private GameObject _textContainer;

    private Coroutine _showCoroutine;

    private void Awake()
    {
        // Hidden at start so the results text only appears once ShowText runs.
        _textContainer.SetActive(false);
    }

    public void ShowText(string text, float duration)
    {
        foreach (var textMesh in _textMeshes)
        {
            textMesh.text = text;
        }

        // An earlier coroutine still running is stopped, so it cannot hide the container while this
        // message is showing.
        if (_showCoroutine != null)
        {
            StopCoroutine(_showCoroutine);
        }
        _showCoroutine = StartCoroutine(ShowCoroutine(duration));
    }

    private IEnumerator ShowCoroutine(float duration)
    {
        // Fixed one second delay before the text appears, added on top of the requested duration.
        yield return new WaitForSeconds(1f);

        _textContainer.SetActive(true);
        yield return new WaitForSeconds(duration);
        _textContainer.SetActive(false);
    }
}
