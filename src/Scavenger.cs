/*
 * Applies a player character's look: the body material, the coloured "P1" to "P4" label and arrow,
 * and whether the label is visible. An FMOD event instance is created from path in Awake. It is
 * started and then released in OnDestroy, so its sound plays as the character is removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scavenger : MonoBehaviour
{
    [SerializeField]
    private SkinnedMeshRenderer _skinnedMeshRenderer;
    public Text PlayerIndicator;
    public Text PlayerIndicatorArrow;

    [FMODUnity.EventRef]
    public string path;

    FMOD.Studio.EventInstance _instance;

    private void Awake()
    {
        _instance = FMODUnity.RuntimeManager.CreateInstance(path);
    }

    public void SetPlayerColor(Material playerColor)
    {
        _skinnedMeshRenderer.material = playerColor;
    }

    /// <summary>
    /// An id outside Player1 to Player4 keeps the old label text but still recolours the label and
    /// the arrow.
    /// </summary>
    public void SetPlayerIndicator(PlayerNum playerId, Color color)
    {
        if(playerId == PlayerNum.Player1)
        {
            PlayerIndicator.text = "P1";
        }
        else if(playerId == PlayerNum.Player2)
        {
            PlayerIndicator.text = "P2";
        }
        else if (playerId == PlayerNum.Player3)
        {
            PlayerIndicator.text = "P3";
        }
        else if (playerId == PlayerNum.Player4)
        {
            PlayerIndicator.text = "P4";
        }
        PlayerIndicator.color = color;
        PlayerIndicatorArrow.color = color;
    }

    /// <summary>
    /// Only the label is toggled; the arrow keeps whatever state it already had.
    /// </summary>
    public void SetPlayerIndicatorActive(bool isActive)
    {
        PlayerIndicator.enabled = isActive;
    }

    private void OnDestroy()
    {
        // Releasing right after start lets FMOD finish playing the event before freeing it.
        _instance.start();
        _instance.release();
    }
}
