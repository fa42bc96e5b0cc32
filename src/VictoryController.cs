/*
 * Runs the victory screen. It names the players returned by GetCurrentPlayers as winners. After a
 * three-second delay it shows the restart prompt and lets the action input restart the game
 * through GameplayManager.
 */
using Inputs;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VictoryController : PlayerInput {

    public Text PlayersText;
    public Text PressButtonToRestartText;

    private bool _canRestart;

	// Use this for initialization
	void Start ()
    {
        GetWinners();
        // Invoke looks up WeCanRestart by this string, so renaming that method stops restart from
        // ever being enabled.
        Invoke("WeCanRestart", 3f);
	}

    protected override void Update()
    {
        base.Update();

        // _canRestart stays false until WeCanRestart runs, so presses during the first three
        // seconds are ignored.
        if (_canRestart && GetActionInput() == true)
        {
            RestartGame();
        }
    }

    private void GetWinners()
    {
        List<PlayerData> winners = MonoSingleton< GameplayManager >.Instance.GetCurrentPlayers();
        string text = string.Empty;
        // Joins the players' integer ids, e.g. ids 1 and 3 give "PLAYER 1 AND PLAYER 3". An empty
        // list leaves the text empty.
        for(int i = 0; i < winners.Count; ++i)
        {
            if(i == 0)
            {
                text = string.Format("PLAYER {0}", (int)winners[i].PlayerId);
            }
            else
            {
                text += string.Format(" AND PLAYER {0}", (int)winners[i].PlayerId);
            }
        }
        PlayersText.text = text;
    }

    private void RestartGame()
    {
        MonoSingleton<GameplayManager>.Instance.RestartGame();
    }

    private void WeCanRestart()
    {
        PressButtonToRestartText.enabled = true;
        _canRestart = true;
    }
}
