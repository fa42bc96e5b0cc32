/*
 * Moves and turns the player's object from the axes that PlayerInput reads, and loops a footstep
 * sound event while moving. The event instance is created in Awake, started or stopped each
 * Update, stopped on disable, and released on destroy.
 */
using Inputs;
using UnityEngine;

namespace Movement
{
    public class MovementController : PlayerInput
    {
        public float Speed = 5;

        [FMODUnity.EventRef]
        public string path;
        FMOD.Studio.EventInstance _instance;

        private void Awake()
        {
            _instance = FMODUnity.RuntimeManager.CreateInstance(path);
        }

        protected override void Update()
        {
            base.Update();
            if (IsMoving)
            {
                // The object faces the raw input direction. For example, input (1, 0, 1)
                // normalizes to about (0.707, 0, 0.707).
                transform.forward = new Vector3(HorizontalAxisValue, 0, VerticalAxisValue).normalized;
                // Moves Speed units per second along the new facing in world space, so diagonal
                // input is no faster.
                transform.Translate(transform.forward * Speed * Time.deltaTime, Space.World);

                // Started from stopped only, since a start while playing restarts the steps;
                // stopped immediately once input ends.
                _instance.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
                if (state == FMOD.Studio.PLAYBACK_STATE.STOPPED)
                {
                    _instance.start();
                }
            }
            else
            {
                _instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
        }

        private void OnDestroy()
        {
            _instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            _instance.release();
        }

        private void OnDisable()
        {
            // Update does not run while disabled, so without this stop a playing sound would keep
            // going.
            _instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
}
