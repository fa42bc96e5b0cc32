/*
 * Keeps game state for up to four players across scenes. CreateNewPlayer calls AddPlayer, and the
 * fourth registration moves to the game scene. During play, SumPieceToPlayer counts the pieces
 * that PickObjectController delivers. When a player reaches NumPiecesByPlayer, that player is
 * hidden and marked as driving the machine. KillPlayer and DestroyAllExistingPieces then check
 * whether every survivor is driving and, if so, load the victory scene. Other components follow
 * progress through the events, and the Set methods drive parameters of the music instance.
 */
using FMOD.Studio;
using FMODUnity;
using Robot;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameplayManager : MonoSingleton<GameplayManager>
{
    public delegate void PiecesCompleted(PlayerNum player);
    public event PiecesCompleted OnPiecesCompleted;
    public delegate void NewPieceWon(PlayerNum player, int numberOfPieces);
    public event NewPieceWon OnNewPieceWon;
    public delegate void RegeneratePieces();
    public event RegeneratePieces OnRegeneratePieces;
    public delegate void DestroyAllPieces();
    public event DestroyAllPieces OnDestroyAllPieces;
    public delegate void PlayerDead(PlayerNum player);
    public event PlayerDead OnPlayerDead;

    /// <summary>
    /// PlayerData is a reference type (GetPlayerById can return null), so edits made through loop
    /// variables or First persist in this list.
    /// </summary>
    [SerializeField] private List<PlayerData> _players;
    [SerializeField] private GameObject _scavengerGONoScripts;
    public GameObject ScavengerGoNoScripts => _scavengerGONoScripts;
    /// <summary>
    /// Pieces each player must deliver before driving the machine; fixed at 3.
    /// </summary>
    private int _numPiecesByPlayer = 3;

    [EventRef]
    public string path;
    private EventInstance _FMODEventInstance;
    [EventRef]
    public string musicPath;
    private EventInstance _musicInstance;
    public MenuMusic menuMusic;

    public int NumPiecesByPlayer => _numPiecesByPlayer;

    private CPU cpu;


    public override void Init()
    {
        // Kept across loads so player records and music continue from the lobby to the game and
        // victory scenes.
        DontDestroyOnLoad(gameObject);
        _players = new List<PlayerData>();
        _FMODEventInstance = RuntimeManager.CreateInstance(path);
        _musicInstance = RuntimeManager.CreateInstance(musicPath);
    }

    public void AddPlayer(GameObject newPlayer, Material playerColor, Color PlayerIndicatorColor)
    {
        _players.Add(new PlayerData { 
            PlayerId = newPlayer.GetComponent<Movement.MovementController>().PlayerNum, 
            GO = newPlayer, 
            NumberOfPieces = 0,
            PlayerColor = playerColor,
            PlayerIndicatorColor = PlayerIndicatorColor,
            IsDrivingMachine = false
        });

        // Only the fourth addition triggers this. Invoke finds GoToGameScene by its name after 3
        // seconds, so renaming that method stops the transition.
        if(_players.Count == 4)
        {
            _FMODEventInstance.start();
            menuMusic.StopMusic();
            Invoke("GoToGameScene", 3);
        }
    }

    public void KillPlayer(PlayerNum player)
    {

        // Unknown ids are ignored. The carried piece is dropped first so it is detached before the
        // player object is destroyed.
        if(_players.Exists(p => p.PlayerId == player))
        {
            var playerToKill = _players.First(p => p.PlayerId == player);
            playerToKill.GO.GetComponent<PickObjectController>().Unpick();
            Destroy(playerToKill.GO);
            _players.Remove(playerToKill);
            if(OnPlayerDead != null)
            {
                OnPlayerDead(player);
            }

            // Victory needs every remaining player to be driving: both when two are left, the one
            // when one is left. With three or four left, nothing is checked.
            if(_players.Count == 2)
            {
                if(_players.Count(p => p.IsDrivingMachine) == 2)
                {
                    Invoke("GoToVictoryScene", 1);
                }
            }

            if(_players.Count == 1)
            {
                if(_players.Count(p => p.IsDrivingMachine) == 1)
                {
                    Invoke("GoToVictoryScene", 1);
                }
            }
        }


    }

    /// <summary>
    /// Example with 3 required: the third delivery raises OnNewPieceWon(player, 3), then
    /// OnPiecesCompleted, then hides the player's object.
    /// </summary>
    public void SumPieceToPlayer(PlayerNum player)
    {
        var playerData = _players.First(p => p.PlayerId == player);
        playerData.NumberOfPieces++;
        if(OnNewPieceWon != null)
        {
            OnNewPieceWon(player, playerData.NumberOfPieces);
        }
        if (playerData.NumberOfPieces >= _numPiecesByPlayer)
        {
            if (OnPiecesCompleted != null)
            {
                OnPiecesCompleted(player);
            }
            playerData.GO.SetActive(false);
            playerData.IsDrivingMachine = true;
        }
    }

    public PlayerData GetPlayerById(PlayerNum playerId)
    {
        foreach(var player in _players)
        {
            if (player.PlayerId == playerId)
            {
                return player;
            }
        }
        // Null when no registered player has that id.
        return null;
    }

    public void RestartGame()
    {
        foreach(var player in _players)
        {
            Destroy(player.GO);
        }

        _players.Clear();
        Destroy(transform.gameObject);
        GoToMainMenu();
        // The next manager makes its own instances; these are freed once they stop.
        _FMODEventInstance.release();
        _musicInstance.release();
    }

    /// <summary>
    /// Listeners rebuild the pieces first, then every driving flag is cleared; piece counts are
    /// left as they are.
    /// </summary>
    public void GenerateNewPieces()
    {
        if (OnRegeneratePieces != null)
        {
            OnRegeneratePieces();
        }
        foreach(var player in _players)
        {
            player.IsDrivingMachine = false;
        }
    }

    /// <summary>
    /// Reactivates only hidden players, which are those who completed their pieces, and reports
    /// their reset count of 0.
    /// </summary>
    public void ActivateAllPlayers()
    {
        foreach(var player in _players)
        {
            if (!player.GO.activeSelf)
            {
                player.GO.SetActive(true);
                player.NumberOfPieces = 0;
                if (OnNewPieceWon != null)
                {
                    OnNewPieceWon(player.PlayerId, 0);
                }
            } 
        }
    }

    /// <summary>
    /// Only the two-player case is checked for victory here.
    /// </summary>
    public void DestroyAllExistingPieces()
    {
        foreach(var player in _players)
        {
            player.NumberOfPieces = 0;
            if(OnNewPieceWon != null)
            {
                OnNewPieceWon(player.PlayerId, 0);
            }
        }
        if(OnDestroyAllPieces != null)
        {
            OnDestroyAllPieces();
        }

        if (_players.Count == 2)
        {
            if (_players.Count(p => p.IsDrivingMachine) == 2)
            {
                Invoke("GoToVictoryScene", 1);
            }
        }
    }

    /// <summary>
    /// Returns the live list, so callers that change it change the manager's state.
    /// </summary>
    public List<PlayerData> GetCurrentPlayers()
    {
        return _players;
    }

    private void GoToGameScene()
    {
        SceneManager.LoadScene("GameScene");
        _musicInstance.start();
    }

    private void GoToMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
        _musicInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // Resets the Win music parameter so the next run starts without the victory state.
        SetVictory(0);
    }

    private void GoToVictoryScene()
    {
        SceneManager.LoadScene("Victory");
        SetVictory(1);
        cpu.StopAllSounds();
    }

    internal void SetCockpitOn()
    {
        // RepairProgress and KillerBotOn are parameters of the music event; setRobotOff clears
        // both.
        _musicInstance.setParameterValue("RepairProgress", 1);
    }

    internal void SetRobotOn()
    {
        _musicInstance.setParameterValue("KillerBotOn", 1);
    }
    internal void setRobotOff()
    {
        _musicInstance.setParameterValue("RepairProgress", 0);
        _musicInstance.setParameterValue("KillerBotOn", 0);
    }

    internal void SetVictory(int value)
    {
        _musicInstance.setParameterValue("Win", value);
    }
    public void setCPU(CPU cpu)
    {
        this.cpu = cpu;
    }
}
