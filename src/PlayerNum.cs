/// <summary>
/// Values 1 to 4 become the number suffix of each player's axis names.
/// </summary>
public enum PlayerNum {  Player1 = 1, Player2 = 2, Player3 = 3, Player4 = 4}
