/*
 * Runs the whole game as a UnityHFSM state machine: rounds loop through InitRound, PlayerTurn,
 * DealerTurn, ResolveRound and CleanupRound against one dealer until that dealer runs out of
 * chips, and then CleanupTable moves on to the next table or back to InitGame. Each state does its
 * work through TableController and AnimationDirector. It then fires the trigger that moves on,
 * either directly, from a coroutine, or from an animation or hand-status callback. GameModel holds
 * the chips and table index that all states share, and WinChips and LoseChips move chips between
 * player and dealer. During PlayerTurn the W and L keys set flags that ResolveRound reads in place
 * of the real hand results.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityHFSM;

/// <summary>
/// Controls game flow.
/// - Although the game within a single table/round is basically blackjack,
/// the full game consists of multiple tables and rounds. Each time one round
/// is completed, if the player hasn't won/lost all their chips, then the
/// next round with the next dealer begins. This happens until all dealers
/// are vanquished and the player wins the game.
/// </summary>
public class Game : MonoBehaviour
{
    /// <summary>
    /// Drives intros, result banners and dealer death animations; its completion callbacks are what
    /// advance InitTable and CleanupTable.
    /// </summary>
    [SerializeField] private AnimationDirector _animDirector;

    private const string TitleText = "Breaking\nBlack\njack";
    private const string WinText = "Win!";
    private const string LoseText = "Lose";
    private const string BlackjackText = "Black\njack!";
    private const string PushText = "Push";
    private const string GameOverText = "Game Over";
    /// <summary>
    /// Used as both the banner time and the wait in InitGame and ResolveRound banners, while
    /// ResolveRound itself waits a fixed 5 seconds.
    /// </summary>
    private const float ResultsTextDuration = 3.0f;

    /// <summary>
    /// Undefined is never registered as a state; the machine starts in InitGame.
    /// </summary>
    private enum State
    {
        Undefined = 0,
        InitGame,
        InitTable,
        InitRound,
        PlayerTurn,
        DealerTurn,
        ResolveRound,
        CleanupRound,
        CleanupTable,
    }

    private enum Trigger
    {
        Undefined = 0,
        InitGameComplete,
        InitTableComplete,
        InitRoundComplete,
        PlayerTurnComplete,
        DealerTurnComplete,
        ResolveRoundComplete,
        CleanupRoundComplete,
        TableComplete,
        CleanupTableComplete,
        GameOver,
        CheatToWin,
        CheatToLose,
        GameComplete
    }
    
    private GameModel _model;
    private IGameView _view;
    private TableController _tableController;
    
    private StateMachine<State, Trigger> _stateMachine;
    
    //testing
    private bool cheatToWin;
    private bool cheatToLose;

    private void Start()
    {
        _stateMachine = new StateMachine<State, Trigger>();
        
        // CoState runs OnEnterInitGame as a coroutine on this MonoBehaviour, so the state can wait
        // on the title text before moving on.
        _stateMachine.AddState(State.InitGame, new CoState<State, Trigger>(this, OnEnterInitGame));
        _stateMachine.AddState(State.InitTable, onEnter: state => OnEnterInitTable(), onExit: state => OnExitInitTable());
        _stateMachine.AddState(State.InitRound, onEnter: state => OnEnterInitRound());
        _stateMachine.AddState(State.PlayerTurn, onEnter: state => OnEnterPlayerTurn(), onExit: state => OnExitPlayerTurn());
        _stateMachine.AddState(State.DealerTurn, onEnter: state => OnEnterDealerTurn(), onExit: state => OnExitDealerTurn());
        _stateMachine.AddState(State.ResolveRound, new CoState<State, Trigger>(this, OnEnterResolveRound));
        _stateMachine.AddState(State.CleanupRound, onEnter: state => OnEnterCleanupRound(), onExit: state => OnExitCleanupRound());
        _stateMachine.AddState(State.CleanupTable, onEnter: state => OnEnterCleanupTable(), onExit: state => OnExitCleanupTable());
        
        // Main chain: InitGame → InitTable → InitRound → PlayerTurn → DealerTurn → ResolveRound →
        // CleanupRound.
        _stateMachine.AddTriggerTransition(Trigger.InitGameComplete, State.InitGame, State.InitTable);
        _stateMachine.AddTriggerTransition(Trigger.InitTableComplete, State.InitTable, State.InitRound);
        _stateMachine.AddTriggerTransition(Trigger.InitRoundComplete, State.InitRound, State.PlayerTurn);
        _stateMachine.AddTriggerTransition(Trigger.PlayerTurnComplete, State.PlayerTurn, State.DealerTurn);
        _stateMachine.AddTriggerTransition(Trigger.DealerTurnComplete, State.DealerTurn, State.ResolveRound);
        _stateMachine.AddTriggerTransition(Trigger.ResolveRoundComplete, State.ResolveRound, State.CleanupRound);
        // Another round against the same dealer, whose chips carry over.
        _stateMachine.AddTriggerTransition(Trigger.CleanupRoundComplete, State.CleanupRound, State.InitRound);
        // InitGame builds a new GameModel, so chips and TableCount start over.
        _stateMachine.AddTriggerTransition(Trigger.GameOver, State.CleanupRound, State.InitGame);
        _stateMachine.AddTriggerTransition(Trigger.TableComplete, State.CleanupRound, State.CleanupTable);
        // TableCount is raised in OnExitCleanupTable, so InitTable already sees the next table's
        // index.
        _stateMachine.AddTriggerTransition(Trigger.CleanupTableComplete, State.CleanupTable, State.InitTable); 
        _stateMachine.AddTriggerTransition(Trigger.GameComplete, State.CleanupTable, State.InitGame);

        // Both cheats skip DealerTurn and go straight to ResolveRound.
        _stateMachine.AddTriggerTransition(Trigger.CheatToWin, State.PlayerTurn, State.ResolveRound);
        _stateMachine.AddTriggerTransition(Trigger.CheatToLose, State.PlayerTurn, State.ResolveRound);

        // Init enters InitGame at once, which starts its coroutine.
        _stateMachine.SetStartState(State.InitGame);
        _stateMachine.Init();
    }

    /// <summary>
    /// Note: This cheat thing can only work if it happens during the PlayerTurn state,
    /// just be aware of that before you attempt to add this to another part of the code.
    /// </summary>
    private void Update()
    {
        // Outside PlayerTurn the keys set no flag, as a flag left set would decide a later round.
        if (_stateMachine.ActiveStateName != State.PlayerTurn)
        {
            return;
        }

        // Only one key counts per frame, and W is checked first.
        if (Input.GetKeyDown(KeyCode.W)) //W == Win
        {
            cheatToWin = true;
            _stateMachine.TriggerLocally(Trigger.CheatToWin);
        }
        else if (Input.GetKeyDown(KeyCode.L)) //L == Lose
        {
            cheatToLose = true;
            _stateMachine.TriggerLocally(Trigger.CheatToLose);
        }
    }
    
    #region Initializing Game/Table/Round

    private IEnumerator OnEnterInitGame()
    {
        Debug.Log("Initialize");
        
        // On a restart after game over or completion, the previous view is reset, and the old
        // table's button listeners removed, before a fresh model and table replace the old ones.
        if (_view != null)
        {
            _view.ResetAll();
            _view.Deinitialize();
        }
        
        _model = new GameModel();

        // The view found in the scene is shared with the new TableController.
        _view = FindObjectOfType<TableView>();
        _tableController = new TableController(_model, _view);

        _animDirector.HideElementsForIntro(true);
        _animDirector.InitializeAvatar();

        // The title stays up for 3.5 seconds, but the state moves on after 3.
        _animDirector.ShowResultsText(TitleText, 3.5f);

        yield return new WaitForSeconds(ResultsTextDuration);

        _stateMachine.TriggerLocally(Trigger.InitGameComplete);
    }

    private void OnEnterInitTable()
    {
        _animDirector.HideElementsForIntro(true);
        // Each table resets the dealer's stack, while the player's chips carry over. For example,
        // TableCount 0 gives 300, 1 gives 600 and 2 gives 1200.
        _model.DealerChips = _model.DealerStartingChipsByTable();
        _tableController.UpdateChipCounters(false);

        // The state waits here until the intro animation for this table index calls back.
        _animDirector.PlayDealerIntro(_model.TableCount, () =>
        {
            _stateMachine.TriggerLocally(Trigger.InitTableComplete);
        });
    }

    private void OnExitInitTable()
    {
        // Shows again what HideElementsForIntro(true) hid on entry.
        _animDirector.HideElementsForIntro(false);
    }

    private void OnEnterInitRound()
    {
        _tableController.UpdateChipCounters(false);
        // Dealing is synchronous, so the trigger can fire right after it.
        _tableController.Deal();
        _stateMachine.TriggerLocally(Trigger.InitRoundComplete);
    }
    #endregion
    
    #region TurnStates
    
    private void OnEnterPlayerTurn()
    {
        // Listeners and the status handler exist only for the player's turn and are removed on
        // exit, so input in other states does not reach Game.
        _tableController.AddInputListeners();
        _tableController.OnHandStatusChanged += OnPlayerHandStatusChanged;
    }
    
    private void OnExitPlayerTurn()
    {
        _tableController.RemoveInputListeners();
        _tableController.OnHandStatusChanged -= OnPlayerHandStatusChanged;
    }
    
    /// <summary>
    /// The status value is ignored, so any change ends the player's turn.
    /// </summary>
    private void OnPlayerHandStatusChanged(HandStatus handStatus)
    {
        _stateMachine.TriggerLocally(Trigger.PlayerTurnComplete);
    }

    private void OnEnterDealerTurn()
    {
        // Subscribed before DealerPlay starts, so a status change the coroutine raises is not
        // missed.
        _tableController.OnHandStatusChanged += OnDealerHandFinalized;
        
        StartCoroutine(_tableController.DealerPlay());
    }
    
    private void OnExitDealerTurn()
    {
        _tableController.OnHandStatusChanged -= OnDealerHandFinalized;
    }
    
    private void OnDealerHandFinalized(HandStatus status)
    {
        // Live and Undefined mean the dealer has not finished, so the turn cannot end on them.
        if (status == HandStatus.Live || status == HandStatus.Undefined)
        {
            throw new Exception($"{status} is not a valid final status for dealer turn.");
        }
        _stateMachine.TriggerLocally(Trigger.DealerTurnComplete);
    }
    
    #endregion
    
    #region EndTurnResults
    private IEnumerator OnEnterResolveRound()
    {
        if (cheatToWin)
        {
            cheatToWin = false; //revert flag
            // Taking the dealer's whole stack leaves DealerChips at 0, so CleanupRound fires
            // TableComplete.
            WinChips(_model.DealerChips);
            _animDirector.ShowResultsText("Cheater!", ResultsTextDuration);
        }
        else if (cheatToLose)
        {
            cheatToLose = false; //revert flag
            // Losing the whole stack leaves PlayerChips at 0.
            LoseChips(_model.PlayerChips);
        }
        else
        {
            // Each hand result is paid separately. At table 0 the bet is 300 / 3 = 100.
            foreach (var handResult in _tableController.GetRoundResults())
            {
                switch (handResult.Id)
                {
                    case TableController.HandResultId.Lose:
                        LoseChips(_model.BetAmountByTable());
                        {
                            // Checked after the loss. For example, a player with 100 chips loses a
                            // 100 bet, reaches 0, and sees "Game Over" in place of "Lose".
                            var gameOver = _model.PlayerChips <= 0;
                            var text = gameOver ? GameOverText : LoseText;
                            _animDirector.ShowResultsText(text, ResultsTextDuration);
                        }

                        break;
                    case TableController.HandResultId.Push:
                        _animDirector.ShowResultsText(PushText, ResultsTextDuration);
                        break;
                    case TableController.HandResultId.Win:
                        WinChips(_model.BetAmountByTable());
                        _animDirector.ShowResultsText(WinText, ResultsTextDuration);
                        break;
                    case TableController.HandResultId.Blackjack:
                        // At table 0, 100 × 1.5 = 150. At table 1, 200 × 1.5 = 300.
                        WinChips(Mathf.RoundToInt(_model.BetAmountByTable() * _model.BlackjackMultiplier));
                        _animDirector.ShowResultsText(BlackjackText, ResultsTextDuration);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException($"Hand result {handResult.Id} is not valid");
                }
            }
        }

        // A fixed pause for the result banner before cleanup starts.
        yield return new WaitForSeconds(5.0f);

        _stateMachine.TriggerLocally(Trigger.ResolveRoundComplete);
    }

    #endregion

    #region CleanupTable/Round

    private void OnEnterCleanupRound()
    {
        // Hands are cleared before the chip checks decide where the game goes next.
        _tableController.Cleanup();
        if (_model.PlayerChips <= 0)
        {
            _stateMachine.TriggerLocally(Trigger.GameOver);
        }
        
        // A dealer with chips left plays another round; an empty dealer ends the table.
        if (_model.DealerChips > 0)
        {
            _stateMachine.TriggerLocally(Trigger.CleanupRoundComplete);
        }
        else
        {
            _stateMachine.TriggerLocally(Trigger.TableComplete);
        }
    }

    private void OnExitCleanupRound()
    {

    }
    
    private void OnEnterCleanupTable()
    {
        _animDirector.HideElementsForIntro(true);
        // The death animation's callback decides between the next table and game completion.
        _animDirector.PlayDealerDeath(() => OnCleanupTableAnimComplete());
    }

    private void OnCleanupTableAnimComplete()
    {
        // TableCount still holds the finished table here. Tables 0 through 6 go on, and finishing
        // table 7 completes the game, for eight tables in all.
        if (_model.TableCount < 7)
        {
            _stateMachine.TriggerLocally(Trigger.CleanupTableComplete);
        }
        else
        {
            _stateMachine.TriggerLocally(Trigger.GameComplete);
        }
    }
    
    private void OnExitCleanupTable()
    {
        // Runs after OnCleanupTableAnimComplete has read the old count, on either outgoing
        // transition.
        _model.TableCount++;
    }
    

    #endregion

    #region Chips

    /// <summary>
    /// Updates chip totals when player wins, including updates to visual counters.
    /// </summary>
    /// <param name="amount"></param>
    private void WinChips(int amount)
    {
        // A zero or negative amount throws instead of moving chips.
        if (amount <= 0)
        {
            throw new Exception("Amount of chips to win must be greater than zero.");
        }
        
        // Chips only move between the two stacks, so the player and dealer total stays the same.
        _model.PlayerChips += amount;
        _model.DealerChips -= amount;
        _tableController.UpdateChipCounters(true);

        Debug.Log($"<color=green><b>Player Won ${amount}!</b></color> Chip Total: <b>{_model.PlayerChips}</b>");
    }
    
    /// <summary>
    /// Updates chip totals when player loses, including updates to visual counters.
    /// </summary>
    /// <param name="amount"></param>
    private void LoseChips(int amount)
    {
        if (amount <= 0)
        {
            throw new Exception("Amount of chips to lose must be greater than zero.");
        }
        
        // Mirrors WinChips. PlayerChips is compared with zero only later, in ResolveRound and
        // CleanupRound.
        _model.PlayerChips -= amount;
        _model.DealerChips += amount;
        _tableController.UpdateChipCounters(true);
        
        Debug.Log($"<color=orange><b>Player Lost ${amount}...</b></color> Chip Total: <b>{_model.PlayerChips}</b>");
    }
    
    #endregion

    private void OnExitResolveRound()
    {

    }
}
