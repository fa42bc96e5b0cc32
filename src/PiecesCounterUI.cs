/*
 * Keeps the four-player HUD in step with GameplayManager events. It shows each player's piece
 * count as collected against required, and swaps in a killed avatar when that player dies. A
 * battery panel appears when all pieces are destroyed and is hidden when they regenerate. Each
 * player slot is a Text, an avatar and a killed avatar that are always switched together.
 * UpdateBatteryPercentage is public and is not tied to any of these events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PiecesCounterUI : MonoSingleton< PiecesCounterUI >
{
    public Text P1Text;
    public Image P1Avatar;
    public Image P1KilledAvatar;

    public Text P2Text;
    public Image P2Avatar;
    public Image P2KilledAvatar;

    public Text P3Text;
    public Image P3Avatar;
    public Image P3KilledAvatar;

    public Text P4Text;
    public Image P4KilledAvatar;
    public Image P4Avatar;

    public Text BatteryText;
    public GameObject BatteryPanel;

    private void Start()
    {
        // These four subscriptions are matched one for one by the removals in OnDestroy.
        MonoSingleton<GameplayManager>.Instance.OnNewPieceWon += OnNewPieceWon;
        MonoSingleton<GameplayManager>.Instance.OnDestroyAllPieces += OnDestroyAllPieces;
        MonoSingleton<GameplayManager>.Instance.OnRegeneratePieces += OnRegeneratePieces;
        MonoSingleton<GameplayManager>.Instance.OnPlayerDead += OnPlayerDead;
    }

    private void OnDestroy()
    {
        MonoSingleton<GameplayManager>.Instance.OnNewPieceWon -= OnNewPieceWon;
        MonoSingleton<GameplayManager>.Instance.OnDestroyAllPieces -= OnDestroyAllPieces;
        MonoSingleton<GameplayManager>.Instance.OnRegeneratePieces -= OnRegeneratePieces;
        MonoSingleton<GameplayManager>.Instance.OnPlayerDead -= OnPlayerDead;
    }


    /// <summary>
    /// Formats the count against NumPiecesByPlayer, e.g. 3 collected with 5 required shows "3/5". A
    /// PlayerNum other than Player1 to Player4 changes no label.
    /// </summary>
    private void OnNewPieceWon(PlayerNum player, int numberOfPieces)
    {
        if (player == PlayerNum.Player1)
        {
            P1Text.text = string.Format("{0}/{1}", numberOfPieces, MonoSingleton<GameplayManager>.Instance.NumPiecesByPlayer);
        }
        else if (player == PlayerNum.Player2)
        {
            P2Text.text = string.Format("{0}/{1}", numberOfPieces, MonoSingleton<GameplayManager>.Instance.NumPiecesByPlayer);
        }
        else if (player == PlayerNum.Player3)
        {
            P3Text.text = string.Format("{0}/{1}", numberOfPieces, MonoSingleton<GameplayManager>.Instance.NumPiecesByPlayer);
        }
        else if (player == PlayerNum.Player4)
        {
            P4Text.text = string.Format("{0}/{1}", numberOfPieces, MonoSingleton<GameplayManager>.Instance.NumPiecesByPlayer);
        }
    }

    /// <summary>
    /// Hiding the avatar and counter together with showing the killed avatar keeps each slot in
    /// either a live look or a dead look, never a mix.
    /// </summary>
    private void OnPlayerDead(PlayerNum player)
    {
        if(player == PlayerNum.Player1)
        {
            P1Avatar.enabled = false;
            P1KilledAvatar.enabled = true;
            P1Text.enabled = false;
        }
        else if (player == PlayerNum.Player2)
        {
            P2Avatar.enabled = false;
            P2KilledAvatar.enabled = true;
            P2Text.enabled = false;
        }
        else if (player == PlayerNum.Player3)
        {
            P3Avatar.enabled = false;
            P3KilledAvatar.enabled = true;
            P3Text.enabled = false;
        }
        else if (player == PlayerNum.Player4)
        {
            P4Avatar.enabled = false;
            P4KilledAvatar.enabled = true;
            P4Text.enabled = false;
        }
    }


    /// <summary>
    /// The panel stays visible until OnRegeneratePieces hides it.
    /// </summary>
    private void OnDestroyAllPieces()
    {
        ShowBatteryPanel();
    }

    /// <summary>
    /// Sets every slot to the killed look first, then turns back on only the players returned by
    /// GetCurrentPlayers. Anyone missing from that list therefore stays shown as killed. For
    /// example, if only Player2 and Player4 remain, slots 1 and 3 end dead and slots 2 and 4 live.
    /// Counter text is re-enabled but its contents are not rewritten here.
    /// </summary>
    private void OnRegeneratePieces()
    {
        HideBatteryPanel();

        P1Avatar.enabled = false;
        P1KilledAvatar.enabled = true;
        P1Text.enabled = false;

        P2Avatar.enabled = false;
        P2KilledAvatar.enabled = true;
        P2Text.enabled = false;

        P3Avatar.enabled = false;
        P3KilledAvatar.enabled = true;
        P3Text.enabled = false;

        P4Avatar.enabled = false;
        P4KilledAvatar.enabled = true;
        P4Text.enabled = false;

        List<PlayerData> players = MonoSingleton<GameplayManager>.Instance.GetCurrentPlayers();
        foreach(PlayerData player in players)
        {
            if(player.PlayerId == PlayerNum.Player1)
            {
                P1Avatar.enabled = true;
                P1KilledAvatar.enabled = false;
                P1Text.enabled = true;
            }
            else if(player.PlayerId == PlayerNum.Player2)
            {
                P2Avatar.enabled = true;
                P2KilledAvatar.enabled = false;
                P2Text.enabled = true;
            }
            else if(player.PlayerId == PlayerNum.Player3)
            {
                P3Avatar.enabled = true;
                P3KilledAvatar.enabled = false;
                P3Text.enabled = true;
            }
            else if (player.PlayerId == PlayerNum.Player4)
            {
                P4Avatar.enabled = true;
                P4KilledAvatar.enabled = false;
                P4Text.enabled = true;
            }
        }
    }

    private void ShowBatteryPanel()
    {
        BatteryPanel.SetActive(true);
    }

    private void HideBatteryPanel()
    {
        BatteryPanel.SetActive(false);
    }

    /// <summary>
    /// Appends a percent sign, e.g. 75 becomes "75%". The value is not clamped, so anything outside
    /// 0 to 100 is shown as given.
    /// </summary>
    public void UpdateBatteryPercentage(int value)
    {
        BatteryText.text = string.Format("{0}%", value);
    }
}
