/*
 * Lets a player carry one piece at a time and deliver it to the machine. Trigger callbacks track
 * the nearest Piece-tagged collider and whether the player stands in a Machine area. In Update,
 * the action input either picks the near piece onto AnchorReference or drops the carried one. A
 * drop inside the machine area reports the delivery to GameplayManager, destroys the piece and
 * plays the repair sound. The static OnPickPiece event announces each pick and drop with the
 * player number.
 */
using FMOD.Studio;
using FMODUnity;
using Inputs;
using UnityEngine;

public class PickObjectController : PlayerInput
{
    public delegate void PickPiece(bool isPick, PlayerNum player);
    public static event PickPiece OnPickPiece;
    public Transform AnchorReference;

    private Transform _nearPiece;
    private Transform _pickedPiece;
    private float _originalYPosition;
    private bool _hasPickedAPiece;
    private bool _inMachineArea;

    [EventRef]
    public string pickSoundPath;
    private EventInstance _PickSoundInstance;
    [EventRef]
    public string repairSoundPath;
    private EventInstance _RepairSoundInstance;

    private void Awake()
    {
        _PickSoundInstance = RuntimeManager.CreateInstance(pickSoundPath);
        _RepairSoundInstance = RuntimeManager.CreateInstance(repairSoundPath);
    }

    private void OnDestroy()
    {
        _PickSoundInstance.release();
        _RepairSoundInstance.release();
    }

    protected override void Update()
    {
        base.Update();

        // The return stops the same press from dropping the piece it just picked up, since the
        // second check would pass in the same frame.
        if (_nearPiece != null && GetActionInput() && !_hasPickedAPiece)
        {
            Pick(_nearPiece);
            return;
        }

        if(_hasPickedAPiece && GetActionInput())
        {
            Unpick();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        DetectPiece(other);
        DetectMachine(other);
    }

    /// <summary>
    /// Stay runs detection again because any Piece exit clears _nearPiece, even when a different
    /// piece is still in range.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        DetectPiece(other);
        DetectMachine(other);
    }

    private void OnTriggerExit(Collider other)
    {
        UndetectPiece(other);
        UndetectMachine(other);
    }


    private void DetectPiece(Collider other)
    {
        if (other.tag.Equals("Piece"))
        {
            _nearPiece = other.transform;
            // This height is reused as the upward offset when the piece is dropped.
            _originalYPosition = other.transform.position.y;
        }
    }

    private void UndetectPiece(Collider other)
    {
        if (other.tag.Equals("Piece"))
        {
            _nearPiece = null;
        }
    }

    private void DetectMachine(Collider other)
    {
        if (other.tag.Equals("Machine"))
        {
            _inMachineArea = true;
        }
    }

    private void UndetectMachine(Collider other)
    {
        if (other.tag.Equals("Machine"))
        {
            _inMachineArea = false;
        }
    }

    private void Pick(Transform piece)
    {
        _hasPickedAPiece = true;
        _pickedPiece = piece;
        // Parenting makes the piece follow the player until Unpick detaches it.
        _pickedPiece.parent = AnchorReference;
        _pickedPiece.transform.position = AnchorReference.position;
        _pickedPiece.transform.forward = transform.forward;
        OnPickPiece(true, PlayerNum);
        _pickedPiece.GetComponent<Animator>().SetBool("IsPicked", true);

        _PickSoundInstance.start();
    }

    /// <summary>
    /// Public so KillPlayer can drop a carried piece; it does nothing when no piece is held.
    /// </summary>
    public void Unpick()
    {
        if(_pickedPiece != null)
        {
            _hasPickedAPiece = false;
            _pickedPiece.parent = null;
            // Example: a player at (0,0,0) facing +Z, with a recorded height of 0.5, drops the
            // piece at (0,0.5,2).
            _pickedPiece.transform.position = transform.position + transform.forward*2 + transform.up * _originalYPosition;
            _pickedPiece.transform.forward = transform.forward;
            OnPickPiece(false, PlayerNum);
            _pickedPiece.GetComponent<Animator>().SetBool("IsPicked", false);
            if (_inMachineArea)
            {
                GameplayManager.Instance.SumPieceToPlayer(PlayerNum);
                Destroy(_pickedPiece.gameObject);
                _RepairSoundInstance.start();
            }
            _pickedPiece = null;
        }
    }
}
