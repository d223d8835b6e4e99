/*
 * Sound asset for one UI type that maps positive, neutral and negative to Wwise events.
 * SoundProfileManager builds it in Awake and falls back to the default UI profile for any event
 * left unassigned.
 */
using AK.Wwise;
using UnityEngine;

[CreateAssetMenu(menuName = "Audio/UISoundProfile")]
public class UISoundProfile : SoundProfile
{
    public UIType UIType;

    public AK.Wwise.Event PositiveUIEvent;

    public AK.Wwise.Event NeutralUIEvent;

    public AK.Wwise.Event NegativeUIEvent;
    public override void ConstructDictionary()
    {
        EventDict.Add("positive", PositiveUIEvent);
        EventDict.Add("neutral", NeutralUIEvent);
        EventDict.Add("negative", NegativeUIEvent);
    }
}
