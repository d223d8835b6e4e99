/*
 * A serializable menu entry holding an icon, a colour that defaults to opaque white, a label, and
 * the event invoked on selection.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class TriggeredAction
{
    public Sprite image;
    public Color Color = new Color(1, 1, 1, 1);
    public string Text;
    public EventTrigger.TriggerEvent TriggeredFunctions;
}
