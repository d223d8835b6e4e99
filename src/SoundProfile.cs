/*
 * Base for sound profile assets: subclasses fill EventDict with keyed Wwise events, and
 * TryGetEvent looks them up.
 */
using AK.Wwise;
using System.Collections.Generic;
using UnityEngine;

public abstract class SoundProfile : ScriptableObject

{
    protected Dictionary<string, AK.Wwise.Event> EventDict = new();

    public bool TryGetEvent(string key, out AK.Wwise.Event soundEvent)
    {


        // An unassigned event counts as missing, which lets callers fall back to a default
        // profile.
        if (EventDict.ContainsKey(key) && EventDict[key] != null) 
        {
            soundEvent = EventDict[key];
            return true;
        }


        soundEvent = null;
        return false;
    }

    public abstract void ConstructDictionary();

}
