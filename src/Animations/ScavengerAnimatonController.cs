/*
 * Drives a player character's animator and running particles from the IsMoving state it inherits
 * from PlayerInput, and sets a carry pose when a pick event names this controller's player. Update
 * calls base.Update first and only then reads IsMoving.
 */
using Inputs;
using UnityEngine;

namespace Animations
{
    public class ScavengerAnimatonController : PlayerInput
    {
        public Animator AnimatorCtrl;
        public ParticleSystem RunParticles;

        private void Start()
        {
            // The event is reached through the class name, so it outlives this object; OnDestroy
            // removes the handler again.
            PickObjectController.OnPickPiece += PickObjectController_OnPickPiece;
            RunParticles.Stop();
        }

        protected override void Update()
        {
            base.Update();
            AnimatorCtrl.SetBool("IsRunning", IsMoving);

            if (IsMoving)
            {
                // The isPlaying checks mean Play and Stop are only called when the moving state
                // changes, not on every frame.
                if (!RunParticles.isPlaying)
                {
                    RunParticles.Play();
                }
            }
            else
            {
                if (RunParticles.isPlaying)
                {
                    RunParticles.Stop();
                }
            }
        }

        private void OnDestroy()
        {
            PickObjectController.OnPickPiece -= PickObjectController_OnPickPiece;
        }

        private void PickObjectController_OnPickPiece(bool isPick, PlayerNum player)
        {
            // All controllers receive every pick event, so each one ignores events for other
            // players.
            if(this.PlayerNum == player)
            {
                AnimatorCtrl.SetBool("IsCarry", isPick);
            }
        }
    }
}
