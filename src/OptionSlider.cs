/*
 * Shows the slider's current value beside its label and passes that value, as both number and
 * object, to ApplyChanges.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class OptionSlider : OptionElement
{
    public string optionName;
    public float minValue;
    public float maxValue = 100;
    public TextMeshProUGUI OptionName, Number;
    public Slider slider;

    public override void UpdateOption()
    {
        Number.text = " " + slider.value;
        ApplyChanges(slider.value, slider.value);
    }
}
