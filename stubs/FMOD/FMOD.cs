// Stand-in for FMOD Studio and its Unity integration: no audio; every call is recorded, and the console's
// `sounds` command prints them. The stand-in has every bank loaded.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT
    }

    public struct EventInstance
    {
        internal string path;

        RESULT Record(string call)
        {
            if (path == null) return RESULT.ERR_INVALID_HANDLE;
            FMODUnity.RuntimeManager.Record(call + " " + path);
            return RESULT.OK;
        }

        public RESULT start() => Record("start");

        public RESULT stop(STOP_MODE mode) => Record("stop");

        public RESULT release() => Record("release");

        public RESULT setParameterValue(string name, float value) =>
            Record("parameter " + name + "=" + value.ToString(CultureInfo.InvariantCulture));

        public RESULT setVolume(float volume) => Record("volume " + volume.ToString("0.##", CultureInfo.InvariantCulture));
    }

    public struct Bus
    {
        internal string path;

        /// <summary>
        /// A default Bus, whose path is null, still answers OK here, where FMOD gives
        /// ERR_INVALID_HANDLE.
        /// </summary>
        public RESULT setVolume(float volume)
        {
            FMODUnity.RuntimeManager.Record("volume " + path + " " + volume.ToString("0.##", CultureInfo.InvariantCulture));
            return RESULT.OK;
        }

        public RESULT stopAllEvents(STOP_MODE mode)
        {
            FMODUnity.RuntimeManager.Record("stop all " + path);
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : UnityEngine.PropertyAttribute { }

    public static class RuntimeManager
    {
        static readonly List<string> calls = new List<string>();

        internal static void Reset() => calls.Clear();

        internal static void Record(string call) => calls.Add(call);

        internal static List<string> TakeCalls()
        {
            var taken = new List<string>(calls);
            calls.Clear();
            return taken;
        }

        public static bool HasBankLoaded(string loadedBank) => true;

        public static void PlayOneShot(string path, UnityEngine.Vector3 position = default)
        {
            Record("play " + path);
        }

        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            // Any path makes an instance here, where the FMOD Unity integration throws for an
            // event that no loaded bank holds.
            return new FMOD.Studio.EventInstance { path = path };
        }

        public static FMOD.Studio.Bus GetBus(string path) => new FMOD.Studio.Bus { path = path };
    }
}
