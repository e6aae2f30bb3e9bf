/*
 * Plays the whole game through TableScene, whose log records banners and dealer lines and whose
 * Command, Click and Run calls drive frames. xUnit builds a new instance for each test, so each
 * test starts from a fresh scene seeded the same way, on dealer 1's first round with 300 chips on
 * each side. The tests cover chip flow, the hole-card reveal, the sleeve swap, progress across
 * eight dealers, restarts after a cheat loss or Game Over, and the button visuals.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game played through the example's scene and the engine stand-in's frames.
/// </summary>
public class SceneTests
{
    /// <summary>
    /// Collects the scene's output; the assertions search its text.
    /// </summary>
    private readonly StringWriter _log = new StringWriter();
    private readonly TableScene _scene;

    public SceneTests()
    {
        // Seeding before the scene is built makes every test see the same shuffle and deals.
        UnityEngine.Random.InitState(5);
        _scene = new TableScene(_log);
        _scene.Run();
    }

    /// <summary>
    /// Accepts group separators, such as a counter reading 1,200 as 1200 under the current culture.
    /// </summary>
    private static int Chips(TMPro.TextMeshProUGUI counter) => int.Parse(counter.text, NumberStyles.AllowThousands);

    [Fact]
    public void StartShowsTheTitleAndDealsTheFirstRound()
    {
        Assert.Contains("banner: Breaking Black jack", _log.ToString());
        Assert.Contains("dealer says: Dealer 1 takes the table.", _log.ToString());
        Assert.Equal(300, Chips(_scene.DealerChips));
        Assert.Equal(300, Chips(_scene.PlayerChips));
        Assert.Equal(2, _scene.Cards(_scene.PlayerCards).Count);
        // "##" marks a face-down card: the dealer's first card is hidden and the second is shown.
        Assert.Equal("##", _scene.Cards(_scene.DealerCards)[0]);
        Assert.NotEqual("##", _scene.Cards(_scene.DealerCards)[1]);
        Assert.Single(_scene.Cards(_scene.SleeveCards));
        var screen = _scene.Screen().Split('\n');
        // While the hole card is down, only the player's line shows a total.
        Assert.Contains(screen, line => line.StartsWith("Player:") && line.Contains("total"));
        Assert.Contains(screen, line => line.StartsWith("Dealer:") && !line.Contains("total"));
    }

    [Fact]
    public void HitDealsOneMoreCard()
    {
        Assert.True(_scene.Command("hit"));
        Assert.Equal(3, _scene.Cards(_scene.PlayerCards).Count);
    }

    [Fact]
    public void StandRevealsTheHoleCardAndSettlesTheBet()
    {
        // The reveal happens on the click itself; Run then plays the remaining frames through
        // settlement.
        TableScene.Click(_scene.Stand);
        Assert.DoesNotContain("##", _scene.Cards(_scene.DealerCards));

        _scene.Run();
        var banners = new[] { "Win!", "Lose", "Push", "Black jack!", "Game Over" };
        Assert.Contains(banners, banner => _log.ToString().Contains("banner: " + banner));
        // The allowed changes fit a 100-chip stake: lose -100, push 0, win +100, natural +150.
        Assert.Contains(Chips(_scene.PlayerChips) - 300, new[] { -100, 0, 100, 150 });
        // Chips only move between the two stacks, so their sum stays 600.
        Assert.Equal(600, Chips(_scene.PlayerChips) + Chips(_scene.DealerChips));
        // After settling, the next round is already dealt.
        Assert.Equal(2, _scene.Cards(_scene.PlayerCards).Count);
    }

    [Fact]
    public void ClickingAPlayerCardSwapsItWithTheSleeveCard()
    {
        var player = _scene.Cards(_scene.PlayerCards);
        var sleeve = _scene.Cards(_scene.SleeveCards);

        // "card 1" names the first card: with player [A, B] and sleeve [S], the sleeve becomes [A]
        // and the player [B, S].
        Assert.True(_scene.Command("card 1"));
        Assert.Equal(new[] { player[0] }, _scene.Cards(_scene.SleeveCards));
        Assert.Equal(new[] { player[1], sleeve[0] }, _scene.Cards(_scene.PlayerCards));
    }

    /// <summary>
    /// Each new game shows the title once more, so 2 means one restart.
    /// </summary>
    private int TitleCount() => Regex.Matches(_log.ToString(), "banner: Breaking Black jack").Count;

    [Fact]
    public void CheatWinBeatsTheTableAndTheNextDealerComesWithADoubledStack()
    {
        Assert.True(_scene.Command("w"));
        var log = _log.ToString();
        Assert.Contains("banner: Cheater!", log);
        Assert.Contains("dealer says: Dealer 1 is beaten.", log);
        // The second coordinate must be 1.50; the first may be any number.
        Assert.Matches(@"dealer stops at \([-0-9.]+, 1\.50\)", log);
        Assert.Contains("dealer says: Dealer 2 takes the table.", log);
        // Dealer 2 brings a doubled stack of 600, and the player keeps the 600 won.
        Assert.Equal(600, Chips(_scene.DealerChips));
        Assert.Equal(600, Chips(_scene.PlayerChips));
    }

    [Fact]
    public void BeatingTheEighthDealerStartsANewGameFromTheTitle()
    {
        // Eight cheat wins beat every dealer; the eighth restarts the game at 300 each.
        for (var table = 0; table < 8; table++)
        {
            Assert.True(_scene.Command("w"));
        }
        Assert.Contains("dealer says: Dealer 8 is beaten.", _log.ToString());
        Assert.Equal(2, TitleCount());
        Assert.Equal(300, Chips(_scene.DealerChips));
        Assert.Equal(300, Chips(_scene.PlayerChips));
        Assert.Equal(2, _scene.Cards(_scene.PlayerCards).Count);
    }

    [Fact]
    public void CheatLoseStartsANewGameInWhichOneHitDealsOneCard()
    {
        Assert.True(_scene.Command("l"));
        Assert.Equal(2, TitleCount());
        Assert.Equal(300, Chips(_scene.DealerChips));
        Assert.Equal(300, Chips(_scene.PlayerChips));

        // The old game's table is dropped; collecting it must leave the buttons working.
        GC.Collect();
        // Lets any finalizers of the dropped objects run before the buttons are checked.
        GC.WaitForPendingFinalizers();
        Assert.True(_scene.Hit.interactable);
        Assert.True(_scene.Command("hit"));
        Assert.Equal(3, _scene.Cards(_scene.PlayerCards).Count);
    }

    [Fact]
    public void LosingTheLastChipsShowsGameOverThenANewGame()
    {
        // Capped at 20 rounds so a seed that never loses cannot loop forever; each round hits
        // until Hit turns off, then stands.
        for (var round = 0; round < 20 && !_log.ToString().Contains("banner: Game Over"); round++)
        {
            while (_scene.Hit.interactable)
            {
                _scene.Command("hit");
            }
            _scene.Command("stand");
        }
        Assert.Contains("banner: Game Over", _log.ToString());
        Assert.Equal(2, TitleCount());
        Assert.Equal(300, Chips(_scene.PlayerChips));
    }

    [Fact]
    public void DisabledHitShowsTheOverlayAndAPressedButtonSinksItsText()
    {
        // The overlay is a child named "Dithering" under the Hit button.
        var dithering = _scene.Hit.transform.Find("Dithering").gameObject;
        Assert.False(dithering.activeSelf);
        while (_scene.Hit.interactable)
        {
            _scene.Command("hit");
        }
        Assert.True(dithering.activeSelf);
        Assert.Equal(Color.blue, _scene.Hit.GetComponentInChildren<TMPro.TextMeshProUGUI>().color);
        // Once the hand busts, the Stand button's label reads "Bust".
        Assert.Contains("Stand reads \"Bust\"", _scene.Screen());

        var text = _scene.Stand.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        var resting = text.rectTransform.anchoredPosition;
        // Pressing moves the label by (2, -2) and turns it black; releasing restores both.
        _scene.Stand.OnPointerDown(null);
        Assert.Equal(resting + new Vector2(2f, -2f), text.rectTransform.anchoredPosition);
        Assert.Equal(Color.black, text.color);
        _scene.Stand.OnPointerUp(null);
        Assert.Equal(resting, text.rectTransform.anchoredPosition);
        Assert.Equal(Color.blue, text.color);
    }

    [Fact]
    public void RoundAfterRoundNoCardIsOnTheTableTwice()
    {
        // Builds a scene only so FindObjectOfType can find its TableView; this test drives its own
        // model and controller.
        new TableScene(TextWriter.Null);
        var model = new GameModel();
        var table = new TableController(model, UnityEngine.Object.FindObjectOfType<TableView>());
        for (var round = 0; round < 30; round++)
        {
            table.Deal();
            var hands = new[] { model.PlayerHandModels[0], model.DealerHandModel, model.SleeveModel };
            // Gathers every card from the player's first hand, the dealer's hand and the sleeve;
            // any duplicate identity makes Distinct shorter.
            var cards = hands.SelectMany(hand => Enumerable.Range(0, hand.Count).Select(i => hand[i])).ToList();
            Assert.Equal(cards.Count, cards.Distinct().Count());
            // Clearing the table before the next Deal lets the loop check that cards come back
            // without duplicates.
            table.Cleanup();
        }
    }
}
