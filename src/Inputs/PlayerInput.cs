/*
 * Reads one player's raw horizontal and vertical axes each frame while active, and derives whether
 * the player is moving. The axis names come from the player's number, so PlayerNum must match the
 * input axes that exist for that player.
 */
using Common;
using UnityEngine;

namespace Inputs
{
    public class PlayerInput : MonoBehaviour
    {
        public float HorizontalAxisValue => _horizontalAxisValue;

        public float VerticalAxisValue => _verticalAxisValue;

        public bool IsMoving => _isMoving;

        public PlayerNum PlayerNum = PlayerNum.Player1;

        private float _horizontalAxisValue;
        private float _verticalAxisValue;
        private bool _isActive = true;
        private bool _isMoving;

        public bool IsActive { get => _isActive; set => _isActive = value; }

        protected virtual void Update()
        {
            if (_isActive)
            {
                ReadAxisInputs();
                // Both axis values and IsMoving are refreshed only while active. When IsActive is
                // false they keep their last values, so IsMoving can stay true.
                _isMoving = Mathf.Abs(HorizontalAxisValue) > 0 || Mathf.Abs(VerticalAxisValue) > 0;
            }
        }

        protected virtual void ReadAxisInputs()
        {
            _horizontalAxisValue = Input.GetAxisRaw(CommonFunctions.GetHorizontalAxisNameByPlayer(PlayerNum));
            _verticalAxisValue = Input.GetAxisRaw(CommonFunctions.GetVerticalAxisNameByPlayer(PlayerNum));
        }

        protected bool GetActionInput()
        {
            // GetButtonDown is true only on the frame the button is pressed, not while it is held.
            return Input.GetButtonDown(CommonFunctions.GetActionAxisNameByPlayer(PlayerNum));
        }

    }
}
