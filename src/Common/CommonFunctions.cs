/*
 * Builds each player's input axis names from the player's number.
 */
using UnityEngine;

namespace Common
{
    public static class CommonFunctions
    {
        public static string GetHorizontalAxisNameByPlayer(PlayerNum player)
        {
            // For example, PlayerNum.Player2 gives "HorizontalP2"; the vertical and action names
            // follow the same pattern.
            return $"HorizontalP{(int)player}";
        }

        public static string GetVerticalAxisNameByPlayer(PlayerNum player)
        {
            return $"VerticalP{(int)player}";
        }

        public static string GetActionAxisNameByPlayer(PlayerNum player)
        {
            return $"ActionP{(int)player}";
        }
    }
}
