/*
 * Holds the state of one game: deck, player hands, sleeve, dealer hand, both chip stacks and the
 * current table index. Stakes scale with TableCount.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameModel 
{
    public GameModel()
    {
        Deck = new DeckModel();
        PlayerHandModels = new List<HandModel>
        {
            new HandModel()
        };
        SleeveModel = new HandModel();
        DealerHandModel = new HandModel();

        // The player starts with 300, the same as the first dealer.
        PlayerChips = dealerChipsPerTable;
        DealerChips = dealerChipsPerTable;
        BetAmount = 100;
        BlackjackMultiplier = 1.5f; 
    }

    public DeckModel Deck;
    public List<HandModel> PlayerHandModels;
    public HandModel SleeveModel;
    public HandModel DealerHandModel;
    public int TableCount = 0;

    public int PlayerChips;
    public int DealerChips;

    private const int dealerChipsPerTable = 300;
    /// <summary>
    /// Doubles per table. For example, TableCount 2 gives 300 × 4 = 1200, and its bet is 1200 / 3 =
    /// 400.
    /// </summary>
    public int DealerStartingChipsByTable() => dealerChipsPerTable * (int)Mathf.Pow(2, TableCount);
    public int BetAmountByTable() => DealerStartingChipsByTable() / 3;
    
    private int BetAmount { get; }
    public float BlackjackMultiplier { get; }
}
