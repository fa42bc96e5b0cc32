/*
 * Shows a marker at the cannon's ground target while the cannon's seat is taken, and hides it
 * otherwise.
 */
using UnityEngine;

namespace Robot
{
    [RequireComponent(typeof(Cannon))]
    public class ShootAreaVisualizator : MonoBehaviour
    {
        [SerializeField] private GameObject _areaPrefab;

        private Cannon _associatedCannon;
        private GameObject _areaInstance;

        private void Awake()
        {
            _associatedCannon = GetComponent<Cannon>();

            // The marker is not parented, so Update has to move it to ZoneOfShoot every frame.
            _areaInstance = Instantiate(_areaPrefab, transform.position, Quaternion.identity);
            _areaInstance.SetActive(false);
        }

        private void Update()
        {
            if (_associatedCannon.Seat.IsSeatSet)
            {
                // The activity checks avoid calling SetActive on every frame when nothing changes.
                if (!_areaInstance.activeInHierarchy) { _areaInstance.SetActive(true); }
                _areaInstance.transform.position = _associatedCannon.ZoneOfShoot;
            }
            else
            {
                if (_areaInstance.activeInHierarchy) { _areaInstance.SetActive(false); }
            }
        }

        [ContextMenu("Modify radius")]
        private void ModifyRadius()
        {
            // The marker's diameter is twice ShootArea, the radius of the cannon's gizmo and sphere cast.
            _areaInstance.transform.localScale = Vector3.one * (_associatedCannon.ShootArea * 2);
        }
    }
}
