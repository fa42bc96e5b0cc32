using UnityEngine;

namespace Robot
{
    /// <summary>
    /// Template for seat-driven robot parts. Each LateUpdate does nothing while the seat is empty.
    /// Otherwise it reads input, then either calls DoThings and raises OnActionDone, or calls
    /// StopDoThings and raises OnActionFinished. Both events fire every frame, not only on changes.
    /// </summary>
    public abstract class Controller : MonoBehaviour
    {
        public delegate void OnActionStartedDelegate();
        public delegate void OnActionDoneDelegate();
        public delegate void OnActionFinishedDelegate();
        public OnActionStartedDelegate OnActionStarted;
        public OnActionDoneDelegate OnActionDone;
        public OnActionFinishedDelegate OnActionFinished;

        public bool IsInputEnabled = true;
        public Seat Seat => _seat;

        [SerializeField] protected Seat _seat;
        /// <summary>
        /// It starts false, so OnActionStarted first fires only after one frame without input.
        /// After that it fires once at the start of each new stretch of input.
        /// </summary>
        private bool _firstTime;

        protected abstract void GetInput();
        protected abstract bool HasInput();
        protected abstract void DoThings();
        protected abstract void StopDoThings();

        protected virtual void LateUpdate()
        {
            if (!_seat.IsSeatSet) { return; }

            GetInput();

            // Input is read even while IsInputEnabled is false. A disabled part takes the idle
            // branch.
            if (IsInputEnabled && HasInput())
            {
                if (_firstTime)
                {
                    OnActionStarted?.Invoke();
                    _firstTime = false;
                }
                DoThings();
                OnActionDone?.Invoke();
            }
            else
            {
                StopDoThings();
                OnActionFinished?.Invoke();
                _firstTime = true;
            }
        }
    }
}
