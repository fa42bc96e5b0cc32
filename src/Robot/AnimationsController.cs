/*
 * Drives the Animator on the same GameObject through its parameters: running, fixed and dying are
 * held as bools, and shooting is a one-shot trigger. The Animator is fetched in Awake, so these
 * methods need Awake to have run first.
 */
using UnityEngine;

namespace Robot
{
    public class AnimationsController : MonoBehaviour
    {
        private Animator _animator;

        /// <summary>
        /// The names are hashed once into static ids, so no call looks them up by string.
        /// </summary>
        private static readonly int IsRunningBool = Animator.StringToHash("IsRunning");
        private static readonly int IsFixedBool = Animator.StringToHash("IsFixed");
        private static readonly int DieBool = Animator.StringToHash("Die");
        private static readonly int ShootTrigger = Animator.StringToHash("Shoot");

        public void Wake()
        {
            _animator.SetBool(IsFixedBool, true);
        }

        public void Die()
        {
            _animator.SetBool(DieBool, true);
        }

        /// <summary>
        /// Clears both Die and IsFixed, whichever of them was set.
        /// </summary>
        public void Broke()
        {
            _animator.SetBool(DieBool, false);
            _animator.SetBool(IsFixedBool, false);
        }

        public void Shoot()
        {
            // Unlike the bools, the Animator resets a trigger itself once a transition uses it.
            _animator.SetTrigger(ShootTrigger);
        }

        public void StartRunning()
        {
            _animator.SetBool(IsRunningBool, true);
        }

        public void StopRunning()
        {
            _animator.SetBool(IsRunningBool, false);
        }

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }
    }
}
