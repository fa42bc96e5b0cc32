using UnityEngine;

namespace Common
{
    public static class CommonFunctions
    {
        /// <summary>
        /// Example: Player2 gives "HorizontalP2", matching input axis names.
        /// </summary>
        public static string GetHorizontalAxisNameByPlayer(PlayerNum player)
        {
            string num = ((int)player).ToString();

            return $"HorizontalP{num}";
        }

        public static string GetVerticalAxisNameByPlayer(PlayerNum player)
        {
            string num = ((int)player).ToString();

            return $"VerticalP{num}";
        }

        public static string GetActionAxisNameByPlayer(PlayerNum player)
        {
            string num = ((int)player).ToString();

            return $"ActionP{num}";
        }
    }
}
