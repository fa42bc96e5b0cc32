/*
 * Records whether a player drives a robot part, and which axis names that part reads. CPU sets and
 * clears it, and Controller checks IsSeatSet before reading any axis.
 */
using Common;
using UnityEngine;

namespace Robot
{
    public class Seat : MonoBehaviour
    {
        public bool IsSeatSet { get; private set; }
        public string HorizontalAxis { get; private set; }
        public string VerticalAxis { get; private set; }
        public string ActionAxis { get; private set; }

        public void SetPlayerDriver(PlayerNum playerNum)
        {
            IsSeatSet = true;
            // For example, Player3 gives "HorizontalP3", "VerticalP3" and "ActionP3".
            HorizontalAxis = CommonFunctions.GetHorizontalAxisNameByPlayer(playerNum);
            VerticalAxis = CommonFunctions.GetVerticalAxisNameByPlayer(playerNum);
            ActionAxis = CommonFunctions.GetActionAxisNameByPlayer(playerNum);
        }

        public void DeletePlayerDriver()
        {
            IsSeatSet = false;
            // Names become empty when cleared. Controller returns before reading them while
            // IsSeatSet is false.
            HorizontalAxis = string.Empty;
            VerticalAxis = string.Empty;
            ActionAxis = string.Empty;
        }
    }
}
