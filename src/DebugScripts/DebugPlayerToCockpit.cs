/*
 * Editor context-menu actions that seat players in the robot's CPU or clear every seat, without
 * playing through piece completion.
 */
using UnityEngine;

namespace DebugScripts
{
    public class DebugPlayerToCockpit : MonoBehaviour
    {
        [SerializeField] private PlayerNum _playerSeat1;
        [SerializeField] private PlayerNum _playerSeat2;
        [SerializeField] private Robot.CPU _cpu;

        [ContextMenu("Activate cockpit")]
        public void SetPlayerCockpit()
        {
            // ActivateSeats chooses the seat itself: the cockpit if it is empty, otherwise the
            // legs. So "Activate legs" on an empty robot fills the cockpit.
            _cpu.ActivateSeats(_playerSeat1);
        }

        [ContextMenu("Activate legs")]
        public void SetPlayerLegs()
        {
            _cpu.ActivateSeats(_playerSeat2);
        }

        [ContextMenu("Activate all")]
        public void ActivateAll()
        {
            SetPlayerCockpit();
            SetPlayerLegs();
        }

        [ContextMenu("Delete driver")]
        public void DeletePlayerCockpit()
        {
            _cpu.ReleaseSeats();
        }
    }
}
