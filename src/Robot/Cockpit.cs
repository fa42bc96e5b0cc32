/*
 * Turns the cockpit bone toward the seated player's stick direction at _rotationSpeed degrees per
 * second. It keeps the last reached rotation and reapplies it every LateUpdate, so the aim holds
 * when input stops. ValidForward and ValidRight expose that aim, and Cannon uses them to place its
 * target. A movement sound starts on the first frame of input and stops on the first idle frame.
 */
using UnityEngine;

namespace Robot
{
    public class Cockpit : Controller
    {
        public Vector3 ValidForward => _lastValidForward;
        public Vector3 ValidRight => _lastValidRight;

        [SerializeField] private Transform _cockpitBone;
        [SerializeField] private float _rotationSpeed;

        private Vector3 _lastValidForward;
        private Vector3 _lastValidRight;
        private Vector3 _rotationTarget;
        private Quaternion _lastValidRotation;
        private Quaternion _finalRotationQ;
        private bool _isInMovement;

        [FMODUnity.EventRef]
        public string path;
        FMOD.Studio.EventInstance _instance;

        private void Awake()
        {
            _instance = FMODUnity.RuntimeManager.CreateInstance(path);
            // The aim starts from the bone's own rotation until the first turn.
            _lastValidRotation = _cockpitBone.rotation;
            _lastValidForward = _cockpitBone.forward;
            _lastValidRight = _cockpitBone.right;
        }

        private void OnDestroy()
        {
            _instance.release();
        }

        protected override void LateUpdate()
        {
            // Reapplied before the base method runs, even with no one seated, so the bone keeps
            // its last aimed rotation.
            _cockpitBone.rotation = _lastValidRotation;
            base.LateUpdate();
        }

        protected override void GetInput()
        {
            _rotationTarget.x = Input.GetAxisRaw(_seat.HorizontalAxis);
            _rotationTarget.z = Input.GetAxisRaw(_seat.VerticalAxis);
        }

        protected override bool HasInput()
        {
            return _rotationTarget.magnitude > 0;
        }

        protected override void DoThings()
        {
            // On the first frame of input this only starts the sound and sets the target. Turning
            // begins on the next frame.
            if (_isInMovement)
            {
                Rotate();
            }
            else
            {
                _isInMovement = true;
                _instance.start();
            }

            // The target is set after Rotate, so each turn step heads for the previous frame's
            // stick direction. HasInput ensures the vector is not zero.
            _finalRotationQ = Quaternion.LookRotation(_rotationTarget, Vector3.up);
        }

        private void Rotate()
        {
            // Each step turns at most _rotationSpeed × deltaTime degrees. For example, 90 deg/s at
            // a 0.02 s frame is 1.8 degrees.
            Quaternion newRotationQ = Quaternion.RotateTowards(_lastValidRotation, _finalRotationQ, Time.deltaTime * _rotationSpeed);

            _cockpitBone.rotation = newRotationQ;
            _lastValidRotation = newRotationQ;
            _lastValidForward = _cockpitBone.forward;
            _lastValidRight = _cockpitBone.right;
        }

        protected override void StopDoThings()
        {
            _isInMovement = false;
            StopCockpitSound();
        }

        public void StopCockpitSound()
        {
            _instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
}
