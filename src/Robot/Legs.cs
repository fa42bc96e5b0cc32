/*
 * Walks the robot root in the seated player's stick direction, turning it toward that direction,
 * while keeping the cockpit bone's world rotation unchanged. It holds two sound events. The
 * movement sound follows input: it starts on the first input frame and stops on idle frames. The
 * robot-on sound is started by StartRobotSound and stopped only by StopRobotSounds.
 */
using UnityEngine;

namespace Robot
{
    public class Legs : Controller
    {
        [SerializeField] private float _speed;
        [SerializeField] private float _rotationSpeed;
        [SerializeField] private Transform _root;
        [SerializeField] private Transform _cockpitBone;

        private Vector3 _movementTarget;
        private Quaternion _finalRotationQ;
        private Quaternion _cockpitRotationQ;
        private bool _isInMovement;

        [FMODUnity.EventRef]
        public string MovementEventPath;
        FMOD.Studio.EventInstance _MovementEventInstance;
        [FMODUnity.EventRef]
        public string RobotOnEventPath;
        FMOD.Studio.EventInstance _RobotOnEventInstance;

        private void Awake()
        {
            _MovementEventInstance = FMODUnity.RuntimeManager.CreateInstance(MovementEventPath);
            _RobotOnEventInstance = FMODUnity.RuntimeManager.CreateInstance(RobotOnEventPath);
        }

        private void OnDestroy()
        {
            StopRobotSounds();
            _MovementEventInstance.release();
            _RobotOnEventInstance.release();
        }

        protected override void GetInput()
        {
            _movementTarget.x = Input.GetAxisRaw(_seat.HorizontalAxis);
            _movementTarget.z = Input.GetAxisRaw(_seat.VerticalAxis);
        }

        protected override bool HasInput()
        {
            return _movementTarget.magnitude > 0;
        }

        protected override void DoThings()
        {
            if (_isInMovement)
            {
                // The cockpit's world rotation is saved before the root turns and restored
                // afterward, so walking does not change where the cockpit aims.
                _cockpitRotationQ = _cockpitBone.rotation;
                _root.rotation = Quaternion.RotateTowards(_root.rotation, _finalRotationQ, Time.deltaTime * _rotationSpeed);
                // The normalized direction keeps the speed at _speed units per second, diagonals
                // included.
                _root.Translate(_movementTarget.normalized * (_speed * Time.deltaTime), Space.World);
                _cockpitBone.rotation = _cockpitRotationQ;
            }
            else
            {
                // The first input frame only starts the movement sound. Walking begins on the next
                // frame.
                _isInMovement = true;
                _MovementEventInstance.start();
            }

            // Set after moving, so each turn step heads for the previous frame's stick direction.
            _finalRotationQ = Quaternion.LookRotation(_movementTarget, Vector3.up);
        }

        protected override void StopDoThings()
        {
            _isInMovement = false;
            // Only the movement sound: the robot-on sound plays until StopRobotSounds.
            _MovementEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }

        public void StopRobotSounds()
        {
            _MovementEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            _RobotOnEventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }

        public void StartRobotSound()
        {
            _RobotOnEventInstance.start();
        }
    }
}
