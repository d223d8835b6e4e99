/*
 * Scene-wide lookup that turns a material type, UI type or player type plus a string key into a
 * Wwise event and posts it. Awake stores the static instance, builds every profile's dictionary
 * and indexes the profiles by type, so it must run before any PlaySoundEvent call. Each lookup
 * tries the profile for that type first, then the matching default profile. Nothing is posted if
 * neither has a usable event.
 */
using AK.Wwise;
using System.Collections.Generic;
using UnityEngine;

public class SoundProfileManager : MonoBehaviour

{
    /// <summary>
    /// Set in Awake; a later manager's Awake overwrites it.
    /// </summary>
    public static SoundProfileManager instance;

    [Header("Profiles")]
    public MaterialSoundProfile DefaultMaterialSoundProfile;

    public UISoundProfile DefaultUISoundProfile;

    public PlayerSoundProfile DefaultPlayerSoundProfile;


    public List<MaterialSoundProfile> MaterialSoundProfiles = new();

    public List<UISoundProfile> UISoundProfiles = new();

    public List<PlayerSoundProfile> PlayerSoundProfiles = new();


    private Dictionary<RefinedMaterialType, MaterialSoundProfile> MaterialSoundProfileDictionary = new();

    private Dictionary<UIType, UISoundProfile> UISoundProfileDictionary = new();

    private Dictionary<PlayerType, PlayerSoundProfile> PlayerSoundProfileDictionary = new();

    [Header("Impact Parameters")]
    public float minVelocity = 3.0f;
    public float maxVelocity = 20.0f;

    void Awake()

    {
        instance = this;

        // Default profiles are built but kept out of the dictionaries, so they are reached only as
        // fallbacks.
        DefaultMaterialSoundProfile.ConstructDictionary();

        foreach (MaterialSoundProfile profile in MaterialSoundProfiles)
        {
            profile.ConstructDictionary();
            // Two profiles with the same material type make Add throw, which stops the rest of
            // Awake.
            MaterialSoundProfileDictionary.Add(profile.materialType, profile);
        }

        DefaultUISoundProfile.ConstructDictionary();
        foreach (UISoundProfile profile in UISoundProfiles)
        {
            profile.ConstructDictionary();
            UISoundProfileDictionary.Add(profile.UIType, profile);
        }

        DefaultPlayerSoundProfile.ConstructDictionary();
        foreach (PlayerSoundProfile profile in PlayerSoundProfiles)
        {
            profile.ConstructDictionary();
            PlayerSoundProfileDictionary.Add(profile.PlayerType, profile);
        }


    }


    /// <summary>
    /// Example: if a material has its own profile but its grab event is unassigned, the lookup
    /// falls back to the default profile's grab; an unknown key returns null from both.
    /// </summary>
    private AK.Wwise.Event GetSoundEvent(RefinedMaterialType materialType, string key)
    {
        AK.Wwise.Event soundEvent = null;

        if (MaterialSoundProfileDictionary.ContainsKey(materialType))
        {
            if (!MaterialSoundProfileDictionary[materialType].TryGetEvent(key, out soundEvent))
            {
                DefaultMaterialSoundProfile.TryGetEvent(key, out soundEvent);
            }
        }
        else
        {
            DefaultMaterialSoundProfile.TryGetEvent(key, out soundEvent);
        }
        return soundEvent;
    }

    private AK.Wwise.Event GetSoundEvent(UIType uiType, string key)
    {
        AK.Wwise.Event soundEvent = null;

        if (UISoundProfileDictionary.ContainsKey(uiType))
        {

            if (!UISoundProfileDictionary[uiType].TryGetEvent(key, out soundEvent))

            {

                DefaultUISoundProfile.TryGetEvent(key, out soundEvent);

            }

        }

        else

        {

            DefaultUISoundProfile.TryGetEvent(key, out soundEvent);

        }

        return soundEvent;


    }

    private AK.Wwise.Event GetSoundEvent(PlayerType playerType, string key)
    {
        AK.Wwise.Event soundEvent = null;

        if (PlayerSoundProfileDictionary.ContainsKey(playerType))
        {

            if (!PlayerSoundProfileDictionary[playerType].TryGetEvent(key, out soundEvent))

            {

                DefaultPlayerSoundProfile.TryGetEvent(key, out soundEvent);

            }

        }

        else

        {

            DefaultPlayerSoundProfile.TryGetEvent(key, out soundEvent);

        }

        return soundEvent;
    }

    public void PlaySoundEvent(ItemComponent item, string key)
    {
        AK.Wwise.Event soundEvent = GetSoundEvent(item.materialType, key);

        // A null result posts nothing.
        soundEvent?.Post(item.gameObject);
    }

    public void PlaySoundEvent(UIType type, string key)
    {
        AK.Wwise.Event soundEvent = GetSoundEvent(type, key);

        // UI sounds post on the manager's own GameObject, not on a UI element.
        soundEvent?.Post(gameObject);
    }

    public void PlaySoundEvent(PlayerMovement player, string key)
    {
        // Always uses the Player type's profile; the player argument only supplies the object to
        // post on.
        AK.Wwise.Event soundEvent = GetSoundEvent(PlayerType.Player, key);

        soundEvent?.Post(player.gameObject);
    }

}
