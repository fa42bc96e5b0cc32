/*
 * Serializable per-player record of identity, scene object, piece count, colours and a driving
 * flag.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    public PlayerNum PlayerId;
    public GameObject GO;
    public int NumberOfPieces;
    public Material PlayerColor;
    public Color PlayerIndicatorColor;
    public bool IsDrivingMachine;
}
