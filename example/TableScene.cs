/*
 * Builds the game's scene out of GameObjects, wires each component's serialized fields by name
 * through reflection, and only then starts play, so every Awake sees its fields already set. Run
 * steps frames until no coroutine or tween is left, and Watch logs each frame's changes to the
 * banner, the dealer's speech, the dealer's sprite and the dealer's motion. Screen rebuilds the
 * table as text from the view objects alone. Command turns a typed word into a button click, a
 * card click or a key press, then runs until idle again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code as Unity's scene loader would build it from a scene file: the
/// objects that src/ expects with their serialized fields set by name, the card prefab and the
/// dealer profiles. The screen is read from the view objects only; clicks and keys are passed on.
/// </summary>
public class TableScene
{
    /// <summary>
    /// Every line Watch logs goes here, stamped with simulated time.
    /// </summary>
    private readonly TextWriter _log;
    private readonly GameObject _resultsContainer;
    private readonly TextMeshProUGUI _resultsText;
    private readonly GameObject _speechBubble;
    private readonly TextMeshProUGUI _speechText;
    private readonly Transform _dealer;
    private readonly SpriteRenderer _dealerNormal;
    private readonly SpriteRenderer _dealerTransformed;
    private readonly TextMeshProUGUI _dealerTotal;
    private readonly TextMeshProUGUI _playerTotal;
    private readonly TextMeshProUGUI _sleeveTotal;

    /// <summary>
    /// Public, so a host can click the buttons and read interactable.
    /// </summary>
    public readonly CustomButton Hit;
    public readonly CustomButton Stand;
    public readonly Transform DealerCards;
    public readonly Transform PlayerCards;
    public readonly Transform SleeveCards;
    public readonly TextMeshProUGUI DealerChips;
    public readonly TextMeshProUGUI PlayerChips;

    /// <summary>
    /// The last banner, speech and sprite name that Show saw, or null when hidden; a change from
    /// these is what gets logged.
    /// </summary>
    private string _banner;
    private string _speech;
    private string _sprite;
    /// <summary>
    /// The dealer's position at the previous frame, for spotting motion.
    /// </summary>
    private Vector3 _dealerAt;
    /// <summary>
    /// How many frames in a row the dealer has moved; zero on a still frame.
    /// </summary>
    private int _movingFrames;
    /// <summary>
    /// Where and when the dealer stood after the first frame of the current run of moving frames.
    /// </summary>
    private Vector3 _moveStart;
    private float _moveTime;

    public TableScene(TextWriter log)
    {
        _log = log;
        // Must come first: each new GameObject adds itself to Engine's roots, and Reset also turns
        // play off, so AddComponent cannot Awake a component before Set fills its fields.
        Engine.Reset();

        var card = new GameObject("Card");
        // Taken out of the roots, the card and its children get no Awake, Start or Update and are
        // never found by FindObjectOfType; the hands only clone it.
        Engine.MakePrefab(card);
        var cardView = card.AddComponent<CardView>();
        Set(cardView, "textUpperLeft", Text("UpperLeft", card.transform));
        Set(cardView, "textLowerRight", Text("LowerRight", card.transform));
        // Seventeen pip children, each holding an Image; Cards finds a card's suit by taking the
        // first enabled one.
        Set(cardView, "suitImages", Enumerable.Range(0, 17).Select(i => Child("Pip" + i, card.transform).AddComponent<Image>()).ToArray());
        Set(cardView, "cardBack", Child("Back", card.transform));

        // The table UI sits in a child that is hidden during intros, so FindObjectOfType still
        // finds the TableView then.
        var table = new GameObject("Table");
        var tableUi = Child("TableUI", table.transform);
        var tableView = table.AddComponent<TableView>();
        // The out arguments fill readonly fields, which only a constructor can do.
        Set(tableView, "dealerHandView", Hand("DealerHand", tableUi.transform, cardView, out DealerCards, out _dealerTotal));
        Set(tableView, "playerHandView", Hand("PlayerHand", tableUi.transform, cardView, out PlayerCards, out _playerTotal));
        Set(tableView, "sleeveView", Hand("SleeveHand", tableUi.transform, cardView, out SleeveCards, out _sleeveTotal));
        // The assignment inside the argument makes the public field and the TableView field the
        // same button.
        Set(tableView, "hitButton", Hit = Button("Hit", tableUi.transform));
        Set(tableView, "standButton", Stand = Button("Stand", tableUi.transform));
        Set(tableView, "_dealerChipText", Counter("DealerChips", tableUi.transform, out DealerChips));
        Set(tableView, "_playerChipText", Counter("PlayerChips", tableUi.transform, out PlayerChips));

        var dealer = new GameObject("Dealer");
        _dealer = dealer.transform;
        _dealerNormal = Child("Normal", _dealer).AddComponent<SpriteRenderer>();
        _dealerTransformed = Child("Transformed", _dealer).AddComponent<SpriteRenderer>();
        _speechBubble = Child("SpeechBubble", _dealer);
        _speechText = Text("Text", _speechBubble.transform);
        var avatar = dealer.AddComponent<DealerAvatar>();
        Set(avatar, "dealerProfiles", LoadDealerProfiles());
        Set(avatar, "spriteNormal", _dealerNormal);
        Set(avatar, "spriteTransformed", _dealerTransformed);
        Set(avatar, "speechBubble", _speechBubble);
        Set(avatar, "speechBubbleText", _speechText);

        var results = new GameObject("Results");
        _resultsContainer = Child("Container", results.transform);
        _resultsText = Text("Text", _resultsContainer.transform);
        var resultsText = results.AddComponent<ResultsText>();
        Set(resultsText, "_textMeshes", new[] { _resultsText });
        Set(resultsText, "_textContainer", _resultsContainer);

        var director = new GameObject("AnimationDirector").AddComponent<AnimationDirector>();
        Set(director, "_dealerAvatar", avatar);
        Set(director, "_resultsText", resultsText);
        Set(director, "_hiddenDuringIntroContainer", tableUi);

        Set(new GameObject("Game").AddComponent<Game>(), "_animDirector", director);
        // Awakens the roots in the order they were created and kept as roots: Table, Dealer,
        // Results, AnimationDirector, then Game.
        Engine.Play();
    }

    private static GameObject Child(string name, Transform parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent);
        return child;
    }

    private static TextMeshProUGUI Text(string name, Transform parent)
    {
        return Child(name, parent).AddComponent<TextMeshProUGUI>();
    }

    private static HandView Hand(string name, Transform parent, CardView cardPrefab, out Transform cards, out TextMeshProUGUI total)
    {
        var hand = Child(name, parent);
        total = Text("Total", hand.transform);
        cards = Child("Cards", hand.transform).transform;
        var handView = hand.AddComponent<HandView>();
        Set(handView, "cardViewPrefab", cardPrefab);
        Set(handView, "totalText", total);
        Set(handView, "cardContainer", cards);
        return handView;
    }

    private static CustomButton Button(string label, Transform parent)
    {
        var button = Child(label, parent);
        Child("Dithering", button.transform).AddComponent<Image>();
        Text("Text", button.transform).text = label;
        return button.AddComponent<CustomButton>();
    }

    private static NumberTextAnimator Counter(string name, Transform parent, out TextMeshProUGUI text)
    {
        var counter = Child(name, parent);
        text = Text("Text", counter.transform);
        var animator = counter.AddComponent<NumberTextAnimator>();
        Set(animator, "_textMesh", text);
        return animator;
    }

    /// <summary>
    /// The eight DealerProfile assets from src/DealerProfiles.json; a sprite named there is a
    /// blank placeholder of that name.
    /// </summary>
    private static DealerProfile[] LoadDealerProfiles()
    {
        var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "DealerProfiles.json"));
        // Each JSON object maps a DealerProfile field name to a string, so every value in the file
        // must be a string.
        return JsonSerializer.Deserialize<Dictionary<string, string>[]>(json).Select(entry =>
        {
            var profile = ScriptableObject.CreateInstance<DealerProfile>();
            foreach (var (name, value) in entry)
            {
                var field = Field(profile, name);
                // A Sprite field gets a new Sprite carrying only the name; any other field gets
                // the string itself, so its type must accept a string.
                field.SetValue(profile, field.FieldType == typeof(Sprite) ? new Sprite { name = value } : value);
            }
            return profile;
        }).ToArray();
    }

    private static void Set(object target, string name, object value)
    {
        Field(target, name).SetValue(target, value);
    }

    private static FieldInfo Field(object target, string name)
    {
        var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        // GetField with DeclaredOnly is asked on each type in turn, up the base types, so that
        // private fields declared in a base class are found too. A name that no type declares
        // walks past object to a null type and fails with a NullReferenceException.
        for (var type = target.GetType(); ; type = type.BaseType)
        {
            var field = type.GetField(name, flags);
            if (field != null)
            {
                return field;
            }
        }
    }

    /// <summary>
    /// Runs frames until nothing is animating or waiting, logging what shows meanwhile.
    /// </summary>
    public void Run()
    {
        // A do-while runs at least one frame even when nothing is busy, so that a command's Start,
        // Update and pressed key still take effect.
        do
        {
            Engine.Frame();
            Watch();
        }
        while (Engine.Busy);
    }

    private void Watch()
    {
        // A hidden banner or bubble passes null, which clears what was shown, so the same text
        // shown again later is logged again.
        Show(ref _banner, _resultsContainer.activeInHierarchy ? _resultsText.text : null, "banner");
        Show(ref _speech, _speechBubble.activeInHierarchy ? _speechText.text : null, "dealer says");
        // The normal sprite wins when both renderers are enabled; with neither, the name is null
        // and nothing is logged.
        var sprite = _dealerNormal.enabled ? _dealerNormal.sprite : _dealerTransformed.enabled ? _dealerTransformed.sprite : null;
        Show(ref _sprite, sprite?.name, "dealer sprite");

        // A walk or a rise moves the dealer every frame; a bob or a shake does not.
        var position = _dealer.position;
        // Only x and y count; z is never compared.
        var moved = position.x != _dealerAt.x || position.y != _dealerAt.y;
        _dealerAt = position;
        // Motion is logged only from the second moving frame in a row, stamped with the first
        // frame's time and position; a one-frame jump is ignored. For example, moves at frames 10
        // and 11 then still at 12 log a move at frame 10's time and a stop at frame 12's.
        if (moved && ++_movingFrames == 1)
        {
            _moveStart = position;
            _moveTime = Time.time;
        }
        else if (moved && _movingFrames == 2)
        {
            Write(_moveTime, $"dealer moves from {At(_moveStart)}");
        }
        else if (!moved && _movingFrames >= 2)
        {
            Write(Time.time, $"dealer stops at {At(position)}");
        }
        _movingFrames = moved ? _movingFrames : 0;
    }

    private static string At(Vector3 position) => $"({position.x:F2}, {position.y:F2})";

    private void Show(ref string shown, string now, string what)
    {
        // Null is never logged. Newlines become spaces, so each log entry stays on one line.
        if (now != null && now != shown)
        {
            Write(Time.time, $"{what}: {now.Replace('\n', ' ')}");
        }
        shown = now;
    }

    private void Write(float time, string line)
    {
        // The time is right-aligned in seven characters with two decimals, so 1.5 seconds prints
        // as "[   1.50s]".
        _log.WriteLine($"[{time,7:F2}s] {line}");
    }

    /// <summary>
    /// The cards of a hand as shown, left to right: value and suit, or ## face down.
    /// </summary>
    public List<string> Cards(Transform cards)
    {
        // Left to right here means the order of the hand's child transforms.
        return Enumerable.Range(0, cards.childCount).Select(i => cards.GetChild(i)).Select(card =>
        {
            if (card.Find("Back").gameObject.activeSelf)
            {
                return "##";
            }
            // First throws if no pip is enabled; the chosen pip's sprite name must parse as a Suit
            // member.
            var pip = Enumerable.Range(0, 17).Select(i => card.Find("Pip" + i).GetComponent<Image>()).First(image => image.enabled);
            return card.Find("UpperLeft").GetComponent<TextMeshProUGUI>().text + Enum.Parse<Suit>(pip.sprite.name).GetDisplaySymbol();
        }).ToList();
    }

    public string Screen()
    {
        var screen = new StringWriter();
        screen.WriteLine($"Chips: dealer {DealerChips.text}, player {PlayerChips.text}");
        foreach (var (name, cards, total) in new[] { ("Dealer", DealerCards, _dealerTotal), ("Player", PlayerCards, _playerTotal), ("Sleeve", SleeveCards, _sleeveTotal) })
        {
            // The total appears only while its object is active in the hierarchy.
            var shown = total.gameObject.activeInHierarchy ? $"   total {total.text}" : "";
            screen.WriteLine($"{name}: {string.Join(" ", Cards(cards))}{shown}");
        }
        // The label is read from the button's Text child, so a change to that text shows on the
        // screen.
        var standLabel = Stand.transform.Find("Text").GetComponent<TextMeshProUGUI>().text;
        screen.WriteLine($"Hit {(Hit.interactable ? "enabled" : "disabled")}, Stand reads \"{standLabel}\"");
        return screen.ToString();
    }

    /// <summary>
    /// Carries out a typed command and runs until idle; false if the line is no command.
    /// </summary>
    public bool Command(string line)
    {
        // An empty or blank line leaves no words, so FirstOrDefault gives null and the default
        // case returns false.
        var words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var cardNumber = 0;
        switch (words.FirstOrDefault())
        {
            case "hit":
                Click(Hit);
                break;
            case "stand":
                Click(Stand);
                break;
            // N must be a whole number from 1 to the number of player cards; with three cards,
            // "card 4" misses this case and the line counts as no command.
            case "card" when words.Length == 2 && int.TryParse(words[1], out cardNumber) && cardNumber >= 1 && cardNumber <= PlayerCards.childCount:
                // The card view is clicked directly, without the down and up that Click sends to a
                // button.
                PlayerCards.GetChild(cardNumber - 1).GetComponent<CardView>().OnPointerClick(new PointerEventData());
                break;
            case "w":
                // The key counts as pressed only in the first frame that Run steps, and that frame
                // then clears it.
                Engine.PressKey(KeyCode.W);
                break;
            case "l":
                Engine.PressKey(KeyCode.L);
                break;
            default:
                return false;
        }
        Run();
        return true;
    }

    /// <summary>
    /// Pointer down, up and click, as the event system sends them.
    /// </summary>
    public static void Click(Button button)
    {
        // One event object serves all three calls. Down and up run the button's state transitions
        // even when it is not interactable; only the click is dropped then.
        var eventData = new PointerEventData();
        button.OnPointerDown(eventData);
        button.OnPointerUp(eventData);
        button.OnPointerClick(eventData);
    }
}
