// Stand-in for the Wwise sound engine (AK.Wwise, AkSoundEngine): no sound plays here; posted events and RTPC
// values are recorded so the host and tests can see them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AK.Wwise
{
    [Serializable]
    public class Event
    {
        // Every post, in order: the Wwise event's name and the GameObject it was posted on.
        public static readonly List<(string eventName, GameObject gameObject)> Posted = new List<(string, GameObject)>();
        static uint lastPlayingId;

        public string Name { get; set; }

        // Returns the playing id, or 0 (Wwise's invalid id) when this field names no Wwise event.
        public uint Post(GameObject gameObject)
        {
            if (string.IsNullOrEmpty(Name)) return 0;
            Posted.Add((Name, gameObject));
            return ++lastPlayingId;
        }
    }
}

public static class AkSoundEngine
{
    // The last value set for each global RTPC, by name.
    public static readonly Dictionary<string, float> RTPCValues = new Dictionary<string, float>();

    public static void SetRTPCValue(string name, float value) => RTPCValues[name] = value;
}
