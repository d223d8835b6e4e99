/*
 * One button on an option wheel. It shows an icon, a label and a background colour, and keeps the
 * TriggeredAction that the wheel invokes when this choice is picked.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class OptionChoice : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image Icon;
    public Image BG;
    public TextMeshProUGUI text;
    public Color color;

    OptionWheel myOptionWheel;
    public OptionWheel MyOptionWheel
    {
        get
        {
            // Found lazily among the parents and then cached. The wheel also sets it directly
            // after instantiating the button.
            if (myOptionWheel == null)
            {
                myOptionWheel = GetComponentInParent<OptionWheel>();
            }

            return myOptionWheel;
        }
        set
        {
            myOptionWheel = value;
        }
    }

    public TriggeredAction Option;

    public void SetOption(Sprite icon, string txt, Color color, TriggeredAction opt)
    {
        Icon.sprite = icon;
        text.text = txt;
        this.color = color;
        BG.color = this.color;
        Option = opt;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    } 
    public void OnPointerExit(PointerEventData eventData)
    {
        
    }
}
