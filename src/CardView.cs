/*
 * Renders one card on the UI and reports clicks on it. Awake loads the suit sprites and caches the
 * RectTransform. It must run before SetIdentity, which reads those sprites. SetIdentity writes the
 * value text into both corners. It then switches each pip image on or off from a per-value bitmask
 * held in a static table, and gives every pip the suit's sprite. SetFaceUp only toggles a back
 * cover over the face, and clicks are forwarded through OnClicked with the view itself.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CardView : MonoBehaviour, IPointerClickHandler
{
    [FormerlySerializedAs("cardText")] [SerializeField] private TextMeshProUGUI textUpperLeft;
    [SerializeField] private TextMeshProUGUI textLowerRight;
    [SerializeField] private Image[] suitImages;
    [SerializeField] private GameObject cardBack;

    private Sprite[] suitSprites;
    private RectTransform _rectTransform;
    public RectTransform RectTransform => _rectTransform;

    /// <summary>
    /// One bitmask per card value, indexed by the value's numeric enum value. Entries must stay in
    /// enum order, and a pip array longer than the mask's bit count gets no extra pips.
    /// </summary>
    private static List<int> suitImageActivationLookup;

    public CardIdentity Identity { get; private set; }

    /// <summary>
    /// Sends the clicked view itself, so a single handler can tell which card was pressed.
    /// </summary>
    public event Action<CardView> OnClicked;
    
    public void Awake()
    {
        suitSprites = Resources.LoadAll<Sprite>("suits");
        _rectTransform = GetComponent<RectTransform>();
    }

    public void SetIdentity(CardIdentity cid)
    {
        Identity = cid;
        textUpperLeft.text = Identity.DisplayText;
        textLowerRight.text = Identity.DisplayText;

        // Bit x of the mask decides whether suitImages[x] is shown. For example, a mask of 5
        // (binary 101) enables pips 0 and 2.
        int suitBits = suitImageActivationLookup[(int)cid.Value];
        for (int x = 0; x < suitImages.Length; x++)
        {
            suitImages[x].enabled = IsBitSet(suitBits, x);
            // The suit's numeric value minus one is the sprite index, so a suit with value 1 uses
            // the first loaded sprite.
            suitImages[x].sprite = suitSprites[(int)Identity.Suit - 1];
        }
    }

    /// <summary>
    /// Runs once before the type is first used, filling the table shared by all instances.
    /// </summary>
    static CardView()
    {
        suitImageActivationLookup = new List<int>();
        suitImageActivationLookup.Add(0);                    // Undefined
        suitImageActivationLookup.Add(0b10000000100000001);  // Ace
        suitImageActivationLookup.Add(0b00000100000100000);  // Two
        suitImageActivationLookup.Add(0b00000100100100000);  // Three
        suitImageActivationLookup.Add(0b10001000000010001);  // Four
        suitImageActivationLookup.Add(0b10001000100010001);  // Five
        suitImageActivationLookup.Add(0b10101000000010101);  // Six
        suitImageActivationLookup.Add(0b10101000001010101);  // Seven
        suitImageActivationLookup.Add(0b10101010001010101);  // Eight
        suitImageActivationLookup.Add(0b11011000001011011);  // Nine
        suitImageActivationLookup.Add(0b11011010001011011);  // Ten
        suitImageActivationLookup.Add(0b10000000000000001);  // Jack       
        suitImageActivationLookup.Add(0b10000000000000001);  // Queen
        suitImageActivationLookup.Add(0b10000000000000001);  // King
    }

    /// <summary>
    /// Shifts 1 left by pos and masks. IsBitSet(5, 2) is 5 &amp; 4, which is non-zero, so it
    /// returns true.
    /// </summary>
    private bool IsBitSet(int b, int pos)
    {
        return (b & (1 << pos)) != 0;
    }

    /// <summary>
    /// Only the back cover changes, so the face underneath keeps its text and pips while hidden.
    /// </summary>
    public void SetFaceUp(bool faceUp)
    {
        cardBack.SetActive(!faceUp);
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        OnClicked?.Invoke(this);
    }
}
