/*
 * Handles one join slot in the lobby. While it is not ready, it polls the inherited input for its
 * player number. When the action input comes, it shows READY, spawns the player prefab set up with
 * this slot's number and colours, registers it with GameplayManager and plays the ready sound.
 */
using Animations;
using FMOD.Studio;
using FMODUnity;
using Inputs;
using Movement;
using UnityEngine;
using UnityEngine.UI;

public class CreateNewPlayer : PlayerInput 
{
    public GameObject PlayerPrefab;
    public Text PlayerReadyText;
    public Material PlayerColor;
    public Color PlayerIndicatorColor;

    private bool _isReady;
    [EventRef]
    public string path;
    private EventInstance _instance;

    private void Awake()
    {
        _instance = RuntimeManager.CreateInstance(path);
    }

    private void OnDestroy()
    {
        _instance.release();
    }

    protected override void Update()
    {
        // Once AddNewPlayer sets _isReady, input is no longer read, so each slot adds at most one
        // player.
        if(!_isReady)
        {
            base.Update();
            if (GetActionInput())
            {
                PlayerReadyText.text = "READY!!";
                PlayerReadyText.color = Color.green;
                AddNewPlayer();
                //FMOD: Sonido de ready!!
                _instance.start();
            }
        }
    }

    private void AddNewPlayer()
    {
        var player = Instantiate(PlayerPrefab);
        player.GetComponent<MovementController>().PlayerNum = PlayerNum;
        player.GetComponent<ScavengerAnimatonController>().PlayerNum = PlayerNum;
        player.GetComponent<PickObjectController>().PlayerNum = PlayerNum;
        player.GetComponent<Scavenger>().SetPlayerColor(PlayerColor);
        player.GetComponent<Scavenger>().SetPlayerIndicator(PlayerNum, PlayerIndicatorColor);
        player.GetComponent<Scavenger>().SetPlayerIndicatorActive(false);
        // Kept across scene loads so the spawned player survives the switch to the game scene.
        DontDestroyOnLoad(player);

        GameplayManager.Instance.AddPlayer(player, PlayerColor, PlayerIndicatorColor);
        _isReady = true;
    }
}
