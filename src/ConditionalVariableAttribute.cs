/*
 * Attribute carrying three settings for a Unity property attribute: the name of another field, a
 * bool paired with it, and a hide flag. It can mark fields, properties, classes and structs, and
 * subclasses inherit it.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Class |
    System.AttributeTargets.Struct | System.AttributeTargets.Property, Inherited = true)]
public class ConditionalVariableAttribute : PropertyAttribute
{
    public string ConditionalSourceField = "";
    public bool HideInInspector = true;

    public bool targetValue = true;

    /// <summary>
    /// Each constructor sets all three fields, and any bool left out defaults to true.
    /// </summary>
    public ConditionalVariableAttribute(string conditionalSourceField)
    {
        this.ConditionalSourceField = conditionalSourceField;
        this.targetValue = true;
        this.HideInInspector = true;
    }

    public ConditionalVariableAttribute(string conditionalSourceField, bool targetValue)
    {
        this.ConditionalSourceField = conditionalSourceField;
        this.targetValue = targetValue;
        this.HideInInspector = true;
    }

    public ConditionalVariableAttribute(string conditionalSourceField, bool targetValue, bool hideInInspector)
    {
        this.ConditionalSourceField = conditionalSourceField;
        this.targetValue = targetValue;
        this.HideInInspector = hideInInspector;
    }
}
