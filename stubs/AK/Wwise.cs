// Stand-in for the Wwise sound engine (AK.Wwise, AkSoundEngine): no sound plays here; each posted event and each
// RTPC value set is printed on standard output instead.
using System;
using UnityEngine;

namespace AK.Wwise
{
    [Serializable]
    public class Event
    {
        public string Name { get; set; }

        // A field that names no Wwise event posts nothing.
        public void Post(GameObject gameObject)
        {
            if (!string.IsNullOrEmpty(Name)) Console.WriteLine($"Wwise event {Name} posted on {gameObject.name}");
        }
    }
}

public static class AkSoundEngine
{
    public static void SetRTPCValue(string name, float value) => Console.WriteLine($"Wwise RTPC {name} set to {value}");
}
