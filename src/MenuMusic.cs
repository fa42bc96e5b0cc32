/*
 * Menu music is created in Awake and started in Start. On destroy it fades out and is released;
 * GameplayManager can fade it out earlier through StopMusic.
 */
using FMODUnity;
using UnityEngine;

public class MenuMusic : MonoBehaviour
{
    [EventRef]
    public string path;

    private FMOD.Studio.EventInstance _instance;

    private void Awake()
    {
        _instance = RuntimeManager.CreateInstance(path);
    }

    void Start()
    {
        _instance.start();
    }

    private void OnDestroy()
    {
        StopMusic();
        _instance.release();
    }

    internal void StopMusic()
    {
        _instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
