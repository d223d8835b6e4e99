/*
 * Base class for option controls. ApplyChanges stores a value and an object, passes this element
 * to the OnAppliedChanges subscribers, then plays a neutral menu sound.
 */
using UnityEngine;
using UnityEngine.Events;

public class OptionElement : MonoBehaviour
{
    public UnityEvent<OptionElement> OnAppliedChanges;
    [HideInInspector]public float value;
    [HideInInspector]public object obj;
    public virtual void UpdateOption(){}
    public void ApplyChanges(float value, object obj)
    {
        this.value = value;
        this.obj = obj;
        OnAppliedChanges?.Invoke(this);
        SoundProfileManager.instance.PlaySoundEvent(UIType.Menu, "neutral");
    }
}
