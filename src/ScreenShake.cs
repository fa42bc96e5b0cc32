/*
 * Shakes this object's local position around its starting point for a while after each dust shot
 * from the CPU's right cannon. OnShootOnDust reloads the timer, and Update jitters the position
 * until the timer runs out, then snaps it back.
 */
using UnityEngine;
using Robot;

public class ScreenShake : MonoBehaviour {
    [SerializeField]
    private float shakeMagnitude = 0.7f;
    [SerializeField]
    private float dampingSpeed = 1f;
    [SerializeField]
    private CPU _cpu;
    [SerializeField]
    private float shakeDuration;

    Vector3 initialPosition;
    private float _currentShakeTime;

    void Awake()
    {
        _cpu.RightCannon.OnShootOnDust += OnShootOnDust;
        initialPosition = this.transform.localPosition;
    }

    private void OnDestroy()
    {
        _cpu.RightCannon.OnShootOnDust -= OnShootOnDust;
    }

    void Update()
    {
        if(_currentShakeTime > 0)
        {
            this.transform.localPosition = initialPosition + Random.insideUnitSphere * shakeMagnitude;
            // dampingSpeed scales how fast the timer drains. A shakeDuration of 0.5 lasts 0.5 s
            // with dampingSpeed 1 and 0.25 s with dampingSpeed 2.
            _currentShakeTime -= Time.deltaTime * dampingSpeed;
        }
        else
        {
            // Restoring initialPosition on every idle frame removes the offset left by the last
            // shaken frame.
            _currentShakeTime = 0;
            this.transform.localPosition = initialPosition;
        }
    }

    private void OnShootOnDust()
    {
        _currentShakeTime = shakeDuration;
    }
}
