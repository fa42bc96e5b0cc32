/*
 * Each frame points the object's forward along world -Z, whatever its parent's rotation.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
	void Update ()
    {
        transform.forward = Vector3.back;
    }
}
