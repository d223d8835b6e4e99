/*
 * Sound asset for one refined material type that maps the keys impact, grab and craft to Wwise
 * events. SoundProfileManager builds it and indexes it by materialType; calling
 * ConstructDictionary twice on one asset throws on the duplicate keys.
 */
using AK.Wwise;
using UnityEngine;

[CreateAssetMenu(menuName = "Audio/MaterialSoundProfile")]
public class MaterialSoundProfile : SoundProfile
{
    public RefinedMaterialType materialType;

    public AK.Wwise.Event ImpactEvent;

    public AK.Wwise.Event GrabEvent;

    public AK.Wwise.Event CraftEvent;
    public override void ConstructDictionary()
    {
        EventDict.Add("impact", ImpactEvent);
        EventDict.Add("grab", GrabEvent);
        EventDict.Add("craft", CraftEvent);
    }
}
