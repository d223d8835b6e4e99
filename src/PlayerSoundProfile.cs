/*
 * Sound asset for one player type that maps walk and run to footstep Wwise events once
 * ConstructDictionary fills its dictionary.
 */
using AK.Wwise;
using UnityEngine;

[CreateAssetMenu(menuName = "Audio/PlayerSoundProfile")]
public class PlayerSoundProfile : SoundProfile
{

    public PlayerType PlayerType;

    public AK.Wwise.Event WalkFootstepEvent;

    public AK.Wwise.Event RunFootstepEvent;

    public override void ConstructDictionary()
    {

        EventDict.Add("walk", WalkFootstepEvent);
        EventDict.Add("run", RunFootstepEvent);

    }

}
