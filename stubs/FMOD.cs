// Stand-in for FMOD Studio's Unity runtime (FMODUnity, FMOD.Studio): no sound is made. Each event
// instance keeps its path, whether it plays and its parameters, and each change is written to
// RuntimeManager.Log, which the host prints.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }

    public static class RuntimeManager
    {
        /// <summary>
        /// "path start" on each start (a start while playing restarts the event, as in FMOD),
        /// "path stop MODE" from playing, "path name=value" for a parameter's new value.
        /// </summary>
        public static readonly List<string> Log = new List<string>();

        public static FMOD.Studio.EventInstance CreateInstance(string path) => new FMOD.Studio.EventInstance(path);
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public enum PLAYBACK_STATE { PLAYING, STOPPED }

    public struct EventInstance
    {
        private readonly EventState _state;

        internal EventInstance(string path) => _state = new EventState { Path = path };

        public void start()
        {
            _state.Playing = true;
            FMODUnity.RuntimeManager.Log.Add(_state.Path + " start");
        }

        public void stop(STOP_MODE mode)
        {
            if (_state.Playing)
            {
                _state.Playing = false;
                FMODUnity.RuntimeManager.Log.Add(_state.Path + " stop " + mode);
            }
        }

        public void getPlaybackState(out PLAYBACK_STATE state)
        {
            state = _state.Playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
        }

        /// <summary>
        /// No sound is made here, so there is nothing native to free.
        /// </summary>
        public void release()
        {
        }

        public void setParameterValue(string name, float value)
        {
            if (!_state.Parameters.TryGetValue(name, out var old) || old != value)
            {
                _state.Parameters[name] = value;
                FMODUnity.RuntimeManager.Log.Add(_state.Path + " " + name + "=" + value.ToString(CultureInfo.InvariantCulture));
            }
        }

        private sealed class EventState
        {
            public string Path;
            public bool Playing;
            public readonly Dictionary<string, float> Parameters = new Dictionary<string, float>();
        }
    }
}
