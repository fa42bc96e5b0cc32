/*
 * Runs the robot. The first ActivateSeats seats a player in the cockpit and both cannons. The next
 * call, made while the cockpit is taken, wakes the robot, seats a player in the legs and starts a
 * countdown shown as a battery percentage. When the countdown ends, Update releases every seat,
 * asks GameplayManager to reactivate players and possibly generate pieces, then plays the die and
 * broke sequence. Cannon and legs events are forwarded to the animation controller, and the
 * manager's piece-completion event feeds ActivateSeats.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace Robot
{
    public class CPU : MonoBehaviour
    {
        public Cannon RightCannon => _rightCannon;
        public Cannon LeftCannon => _leftCannon;

        [SerializeField] private float _maxActivityTime;
        [SerializeField] private Cockpit _cockpit;
        [SerializeField] private Cannon _rightCannon;
        [SerializeField] private Cannon _leftCannon;
        [SerializeField] private Legs _legs;
        [SerializeField] private AnimationsController _animationsController;
        [SerializeField] private Transform _cockpitSeat;
        [SerializeField] private Transform _legsSeat;

        /// <summary>
        /// Seconds left of robot activity, counted down from _maxActivityTime in Update.
        /// </summary>
        private float _currentActivityTime;
        /// <summary>
        /// Set once the legs are seated. It makes the end-of-activity block run a single time per
        /// activation, because it is cleared there.
        /// </summary>
        private bool _working;
        private GameObject _scavengerCockpitGO;
        private Scavenger _scavengerCockpit;
        private GameObject _scavengerLegsGO;
        private Scavenger _scavengerLegs;

        [FMODUnity.EventRef]
        public string path;
        FMOD.Studio.EventInstance _instance;

        /// <summary>
        /// Because this is async void, callers get no signal when it finishes. The second branch
        /// resumes only after Wake's 300 ms delay, and only then seats the legs and starts the
        /// timer.
        /// </summary>
        public async void ActivateSeats(PlayerNum player)
        {
            if (!_cockpit.Seat.IsSeatSet)
            {
                SetCockpitSeat(player);
                GameplayManager.Instance.SetCockpitOn();
            }
            else
            {
                await Wake();
                SetLegsSeat(player);
                // Refills the timer, so the battery starts at 100 percent each time the legs are
                // taken.
                _currentActivityTime = _maxActivityTime;
                PiecesCounterUI.Instance.UpdateBatteryPercentage(100);
                _working = true;
                GameplayManager.Instance.SetRobotOn();
            }
        }

        public void ReleaseSeats()
        {
            _cockpit.Seat.DeletePlayerDriver();
            _rightCannon.Seat.DeletePlayerDriver();
            _leftCannon.Seat.DeletePlayerDriver();
            _legs.Seat.DeletePlayerDriver();
        }

        private void Awake()
        {
            GameplayManager.Instance.OnPiecesCompleted += OnPiecesCompleted;
            // Both seat figures are created once, as children of their seat transforms, and stay
            // hidden until a player takes that seat.
            _scavengerCockpitGO = Instantiate(GameplayManager.Instance.ScavengerGoNoScripts, _cockpitSeat);
            _scavengerCockpitGO.SetActive(false);
            _scavengerCockpit = _scavengerCockpitGO.GetComponent<Scavenger>();
            _scavengerLegsGO = Instantiate(GameplayManager.Instance.ScavengerGoNoScripts, _legsSeat);
            _scavengerLegsGO.SetActive(false);
            _scavengerLegs = _scavengerLegsGO.GetComponent<Scavenger>();

            // Only the right cannon drives the shoot animation. The left cannon's events are not
            // subscribed.
            _rightCannon.OnActionDone += OnShoot;
            _legs.OnActionStarted += OnStartRunning;
            _legs.OnActionFinished += OnStopRunning;

            _instance = FMODUnity.RuntimeManager.CreateInstance(path);
        }

        private void Start()
        {
            GameplayManager.Instance.setCPU(this);
        }

        void OnDestroy()
        {
            // Unsubscribes what Awake subscribed, so the manager and parts hold no callbacks into
            // a destroyed CPU.
            GameplayManager.Instance.OnPiecesCompleted -= OnPiecesCompleted;
            _rightCannon.OnActionDone -= OnShoot;
            _legs.OnActionStarted -= OnStartRunning;
            _legs.OnActionFinished -= OnStopRunning;
            _instance.release();
        }

        private void Update()
        {
            // For example, with 20 seconds of activity at 0.02 s frames, this branch runs about
            // 1000 frames, lowering the shown percentage as it goes.
            if (_currentActivityTime > 0)
            {
                _currentActivityTime -= Time.deltaTime;
                PiecesCounterUI.Instance.UpdateBatteryPercentage(GetTimePercentage());
            }
            else
            {
                if (_working)
                {
                    GameplayManager.Instance.ActivateAllPlayers();
                    // This is checked before ReleaseSeats, which clears the flag.
                    if (_legs.Seat.IsSeatSet)
                    {
                        GameplayManager.Instance.GenerateNewPieces();
                    }
                    ReleaseSeats();
                    _working = false;
                    ReproduceEndAnimations();
                }
            }
        }

        private int GetTimePercentage()
        {
            // The result is truncated toward zero. For example, 5.9 of 20 seconds gives 29.
            return (int)(_currentActivityTime * 100 / _maxActivityTime);
        }

        private void OnPiecesCompleted(PlayerNum player)
        {
            ActivateSeats(player);
        }

        private async void SetCockpitSeat(PlayerNum player)
        {
            // One player drives the cockpit and both cannons.
            _cockpit.Seat.SetPlayerDriver(player);
            _rightCannon.Seat.SetPlayerDriver(player);
            // Cannon input is held off for 500 ms after seating. The cockpit is not held off.
            _rightCannon.IsInputEnabled = false;
            _leftCannon.Seat.SetPlayerDriver(player);
            _leftCannon.IsInputEnabled = false;
            var data = GameplayManager.Instance.GetPlayerById(player);
            _scavengerCockpit.SetPlayerColor(data.PlayerColor);
            _scavengerCockpit.SetPlayerIndicator(data.PlayerId, data.PlayerIndicatorColor);
            _scavengerCockpitGO.SetActive(true);
            await Task.Delay(500);
            _rightCannon.IsInputEnabled = true;
            _leftCannon.IsInputEnabled = true;
        }

        private void SetLegsSeat(PlayerNum player)
        {
            _legs.Seat.SetPlayerDriver(player);
            // Every existing piece is destroyed when a player takes the legs.
            GameplayManager.Instance.DestroyAllExistingPieces();
            var data = GameplayManager.Instance.GetPlayerById(player);
            _scavengerLegs.SetPlayerColor(data.PlayerColor);
            _scavengerLegs.SetPlayerIndicator(data.PlayerId, data.PlayerIndicatorColor);
            _scavengerLegsGO.SetActive(true);
            // Starts the legs' robot-on sound, which Broke stops through StopRobotSounds.
            _legs.StartRobotSound();
        }

        private async Task Wake()
        {
            // The 300 ms delays in Wake and Die let the animation run before the next step.
            _animationsController.Wake();
            await Task.Delay(300);
        }

        private async Task Die()
        {
            _animationsController.Die();
            await Task.Delay(300);
        }

        /// <summary>
        /// Hides both seat figures, reports the robot off, silences the legs and cockpit, and plays
        /// this CPU's own sound event.
        /// </summary>
        private void Broke()
        {
            _animationsController.Broke();
            _scavengerCockpitGO.SetActive(false);
            _scavengerLegsGO.SetActive(false);
            GameplayManager.Instance.setRobotOff();
            _legs.StopRobotSounds();
            _cockpit.StopCockpitSound();

            _instance.start();
        }

        /// <summary>
        /// Stops the legs and cockpit sounds. This CPU's own event instance is not stopped here.
        /// </summary>
        internal void StopAllSounds()
        {
            _legs.StopRobotSounds();
            _cockpit.StopCockpitSound();
        }

        /// <summary>
        /// The broke step runs only after Die's 300 ms delay.
        /// </summary>
        private async void ReproduceEndAnimations()
        {
            await Die();
            Broke();
        }

        /// <summary>
        /// Controller invokes OnActionDone on every frame the trigger is held. The shoot animation
        /// plays only while the cannon reports IsShooting, which Shoot sets.
        /// </summary>
        private void OnShoot()
        {
            if (_rightCannon.IsShooting)
            {
                _animationsController.Shoot();
            }
        }

        private void OnStartRunning()
        {
            _animationsController.StartRunning();
        }

        private void OnStopRunning()
        {
            _animationsController.StopRunning();
        }

    }
}
