using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

// The engine stand-in keeps one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The jobs played through the example's scene and the engine stand-in's frames.
/// </summary>
public class SceneTests
{
    private readonly StringWriter _log = new StringWriter();
    private readonly TableScene _scene;

    public SceneTests()
    {
        UnityEngine.Random.InitState(5);
        _scene = new TableScene(_log);
        _scene.Run();
    }

    private static int Chips(TMPro.TextMeshProUGUI counter) => int.Parse(counter.text, NumberStyles.AllowThousands);

    [Fact]
    public void StartShowsTheTitleAndDealsTheFirstRound()
    {
        Assert.Contains("banner: Breaking Black jack", _log.ToString());
        Assert.Contains("dealer says: Dealer 1 takes the table.", _log.ToString());
        Assert.Equal(300, Chips(_scene.DealerChips));
        Assert.Equal(300, Chips(_scene.PlayerChips));
        Assert.Equal(2, _scene.Cards(_scene.PlayerCards).Count);
        Assert.Equal("##", _scene.Cards(_scene.DealerCards)[0]);
        Assert.NotEqual("##", _scene.Cards(_scene.DealerCards)[1]);
        Assert.Single(_scene.Cards(_scene.SleeveCards));
        var screen = _scene.Screen().Split('\n');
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
        TableScene.Click(_scene.Stand);
        Assert.DoesNotContain("##", _scene.Cards(_scene.DealerCards));

        _scene.Run();
        var banners = new[] { "Win!", "Lose", "Push", "Black jack!", "Game Over" };
        Assert.Contains(banners, banner => _log.ToString().Contains("banner: " + banner));
        Assert.Contains(Chips(_scene.PlayerChips) - 300, new[] { -100, 0, 100, 150 });
        Assert.Equal(600, Chips(_scene.PlayerChips) + Chips(_scene.DealerChips));
        Assert.Equal(2, _scene.Cards(_scene.PlayerCards).Count);
    }

    [Fact]
    public void ClickingAPlayerCardSwapsItWithTheSleeveCard()
    {
        var player = _scene.Cards(_scene.PlayerCards);
        var sleeve = _scene.Cards(_scene.SleeveCards);

        Assert.True(_scene.Command("card 1"));
        Assert.Equal(new[] { player[0] }, _scene.Cards(_scene.SleeveCards));
        Assert.Equal(new[] { player[1], sleeve[0] }, _scene.Cards(_scene.PlayerCards));
    }
}
