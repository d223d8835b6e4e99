/*
 * Passes the dropdown's selected index, as both value and object, to ApplyChanges.
 */
using TMPro;
using UnityEngine;

[ExecuteAlways]
public class OptionDropdown : OptionElement
{
    public string optionName;
    public TextMeshProUGUI OptionName;
    public TMP_Dropdown dropdown;

    public override void UpdateOption()
    {
        ApplyChanges(dropdown.value, dropdown.value);
    }
}
