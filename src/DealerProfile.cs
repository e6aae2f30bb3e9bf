using UnityEngine;

/// <summary>
/// Basically a ScriptableObject that holds the various sprites and dialogue
/// lines for a specific Dealer.
/// </summary>
[CreateAssetMenu(menuName = "DealerInfo", fileName = "DealerInfo")]
public class DealerProfile : ScriptableObject
{
    [SerializeField] private string name;
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite transformedSprite;
    [SerializeField] private string dialogue1;
    [SerializeField] private string dialogue2;
    [SerializeField] private string dialogueDeath;

    public Sprite NormalSprite => normalSprite;
    public Sprite TransformedSprite => transformedSprite;
    public string Dialogue1 => dialogue1;
    public string Dialogue2 => dialogue2;
    public string DialogueDeath => dialogueDeath;
}
