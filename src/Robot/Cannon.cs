/*
 * Drives one robot cannon from its seated player's action axis. Each LateUpdate recomputes the
 * ground target from the cockpit's last valid aim. While the trigger is held and the cooldown has
 * run out, Shoot waits _rayShowDelay and shows the ray. It plays dust when a dust prefab is set,
 * schedules the ray to hide, plays the sound, and sphere-casts at the target to kill the players
 * it hits. The cooldown goes down only on frames that don't fire.
 */
using Movement;
using System.Threading.Tasks;
using UnityEngine;

namespace Robot
{
    public class Cannon : Controller
    {
        public delegate void OnShootOnDustDelegate();
        public OnShootOnDustDelegate OnShootOnDust;
        public Vector3 ZoneOfShoot;
        public float ShootArea => _shootArea;
        public bool IsShooting => _isShooting;

        [SerializeField] private float _shootDistance;
        [SerializeField] private float _shootArea;
        [SerializeField] private float _shootOffset;
        [SerializeField] private float _shootCooldown;
        [SerializeField] private Transform _rayOrigin;
        [SerializeField] private GameObject _rayPrefab;
        [SerializeField] private float _rayShowDelay;
        [SerializeField] private float _rayDuration;
        [SerializeField] private float _rayWidth;
        [SerializeField] private Cockpit _cockpit;
        [SerializeField] private LayerMask _scavengerLayer;
        [SerializeField] private ParticleSystem _afterShootInstance;
        [SerializeField] private GameObject _shootOnDustPrefab;

        private bool _isPressingTrigger;
        private float _currentCooldown;
        private bool _isShooting;

        private Transform _cockpitTransform;
        private GameObject _shootRayInstance;
        private LineRenderer _lineRenderer;
        /// <summary>
        /// A fixed buffer, so at most four hits are handled per shot.
        /// </summary>
        private RaycastHit[] _hits = new RaycastHit[4];

        [FMODUnity.EventRef]
        public string path;
        FMOD.Studio.EventInstance _instance;

        private void Awake()
        {
            _cockpitTransform = _cockpit.transform;
            _shootRayInstance = Instantiate(_rayPrefab, _rayOrigin);
            ConfigureLineRenderer();
            _shootRayInstance.SetActive(false);
            _afterShootInstance.Stop();

            _instance = FMODUnity.RuntimeManager.CreateInstance(path);
        }

        private void OnDestroy()
        {
            _instance.release();
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // The target is recomputed every frame, even with no one seated, because only the base
            // method returns early. For example, cockpit (0, 2, 0), forward (0, 0, 1), right (1,
            // 0, 0), distance 10 and offset 2 give (2, 2, 10), which is flattened to (2, 0, 10).
            ZoneOfShoot = _cockpitTransform.position + _cockpit.ValidForward * _shootDistance + _cockpit.ValidRight * _shootOffset;
            ZoneOfShoot.y = 0;
        }

        protected override void GetInput()
        {
            // Counts as pressed only for positive axis values.
            _isPressingTrigger = Input.GetAxisRaw(_seat.ActionAxis) > 0;
        }

        protected override bool HasInput()
        {
            return _isPressingTrigger;
        }

        protected override void DoThings()
        {
            // Firing needs the trigger held on a frame when the cooldown is zero or below. Every
            // other frame takes a cooldown step.
            if (_isPressingTrigger && _currentCooldown <= 0)
            {
                Shoot();
            }
            else
            {
                TryDecreaseCooldown();
            }
        }

        private async void Shoot()
        {
            // The cooldown is set before the first await, so the frames during the ray delay
            // cannot fire again.
            _currentCooldown = _shootCooldown;
            _isShooting = true;
            // Everything after this runs _rayShowDelay later, and the sphere cast uses ZoneOfShoot
            // as it is then, not where the cannon aimed when the trigger was pressed.
            await ShowRay();
            if (_shootOnDustPrefab != null)
            {
                ShowDust();
                OnShootOnDust?.Invoke();
            }
            // HideRay is not awaited, so the sound and the sphere cast run at once while the ray
            // stays visible for _rayDuration.
            HideRay();
            _instance.start();

            // Casts a sphere of radius _shootArea upward over _shootArea distance from the
            // flattened target, hitting only the scavenger layer.
            int hits = Physics.SphereCastNonAlloc(ZoneOfShoot, _shootArea, Vector3.up, _hits, _shootArea, _scavengerLayer);
            for (int i = 0; i < hits; i++)
            {
                var hit = _hits[i];
                if (hit.collider != null)
                {
                    PlayerNum playerNum = hit.collider.gameObject.GetComponent<MovementController>().PlayerNum;
                    GameplayManager.Instance.KillPlayer(playerNum);
                }
            }
        }

        protected override void StopDoThings()
        {
            TryDecreaseCooldown();
        }

        private void TryDecreaseCooldown()
        {
            if (_currentCooldown > 0)
            {
                // _isShooting is cleared on the first cooldown step. It stays true only from a
                // shot until the next frame without firing.
                _isShooting = false;
                // For example, a 1 s cooldown at 0.02 s frames needs about 50 non-firing frames
                // before the next shot.
                _currentCooldown -= Time.deltaTime;
            }
        }

        private async Task ShowRay()
        {
            // The delay is in seconds and converted to milliseconds, so 0.25 becomes 250.
            await Task.Delay((int)(_rayShowDelay * 1000));
            _shootRayInstance.SetActive(true);
        }

        private async void HideRay()
        {
            await Task.Delay((int)(_rayDuration * 1000));
            _shootRayInstance.SetActive(false);
            _afterShootInstance.Stop();
            // Stopping first makes Play restart the after-shot particles from the beginning.
            _afterShootInstance.Play();
        }

        private void ShowDust()
        {
            var dust = Instantiate(_shootOnDustPrefab, ZoneOfShoot, Quaternion.identity).GetComponent<ParticleSystem>();
            dust.gameObject.transform.position = ZoneOfShoot;
            dust.Play();
        }

        [ContextMenu("Update line renderer parameters")]
        private void ConfigureLineRenderer()
        {
            _lineRenderer = _shootRayInstance.GetComponent<LineRenderer>();
            _lineRenderer.widthMultiplier = _rayWidth;

            // The prefab's x and y line positions are kept. Only the z values change: the start
            // goes to the ray origin's world z and the end goes _shootDistance beyond it.
            Vector3[] positions = new Vector3[2];
            _lineRenderer.GetPositions(positions);
            positions[0].z = _rayOrigin.transform.position.z;
            positions[1].z = positions[0].z + _shootDistance;
            _lineRenderer.SetPositions(positions);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(ZoneOfShoot, _shootArea);
        }
    }
}
