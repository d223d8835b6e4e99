/*
 * Radial menu for a crafting station. SpawnButtons builds one pie slice and one button per station
 * option, then hands the placed object to the station. Every frame, Update turns the canvas toward
 * the player, maps the cursor angle to a slice and highlights it. Releasing the left button fires
 * the highlighted option, while losing focus or releasing inside the dead zone cancels; either way
 * the station's Argument is cleared and the wheel destroys itself. SpawnButtons must run before
 * the first Update, which reads workstation and user.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OptionWheel : MonoBehaviour
{
    public OptionChoice OptionPrefab;
    public GameObject CirclePart;

    List<GameObject> CircleParts;

    public OptionChoice SelectedOption;
    public List<OptionChoice> Options;

    public GameObject Argument;
    public CraftingStation workstation;

    GameObject user;

    public void SpawnButtons(CraftingStation ws, GameObject argument, GameObject caller)
    {
        CircleParts = new List<GameObject>();
        for(int i = 0; i < ws.Options.Length;i++)
        {
            // Each slice spans 2π/n radians. With 4 options the angle is π/2 and each fill is
            // 0.25, slice 0 is rotated +45° and slice 1 is rotated −45°.
            float angle = Mathf.PI * 2 / (ws.Options.Length);

            //Generate background visual
            float circlePos = angle * i;
            GameObject circlePart = Instantiate(CirclePart, transform);
            circlePart.transform.Find("BG").GetComponent<Image>().fillAmount = (1 / ((float)ws.Options.Length));
            circlePart.transform.localEulerAngles = new Vector3(0, 0, (-circlePos + angle/2)*180/Mathf.PI);
            CircleParts.Add(circlePart);

            //Generate the buttons
            OptionChoice option = Instantiate(OptionPrefab, transform);
            // Buttons sit 100 units from the centre at (sin, cos), so option 0 is at the top and
            // later options run clockwise. With 4 options, option 1 is at the right.
            option.transform.localPosition = new Vector3(Mathf.Sin(circlePos), Mathf.Cos(circlePos)) * 100;
            option.SetOption(ws.Options[i].image, ws.Options[i].Text, ws.Options[i].Color, ws.Options[i]);
            option.MyOptionWheel = this;
            Options.Add(option);
        }

        ws.Argument = argument;
        Argument = argument;
        workstation = ws;
        user = caller;
    }

    private void Update()
    {
        Transform wheelTransform = workstation.transform.Find("Canvas").transform;
        // Looking at the head position mirrored through the canvas turns the canvas forward away
        // from the player's head.
        wheelTransform.LookAt(2*wheelTransform.position - user.GetComponent<PlayerMovement>().Head.transform.position);
        Vector3 screenPos = Camera.main.WorldToScreenPoint(wheelTransform.position);

        Vector2 mousePos = Input.mousePosition;

        float angle = Mathf.PI * 2 / Options.Count;

        // Converts the cursor angle to match the button layout. After flipping the direction and
        // shifting by −π/2 plus half a slice, straight up gives angle/2, which is option 0.
        // Straight right with 4 options gives 3π/4, which is option 1.
        float circlePos = Mathf.Atan2(mousePos.y - screenPos.y, mousePos.x - screenPos.x) + Mathf.PI;
        circlePos = (Mathf.PI * 2) - circlePos;
        circlePos += -Mathf.PI/2 + angle / 2;

        if(circlePos < 0)
        {
            circlePos += Mathf.PI * 2;
        }

        int selectedOption = (int)(circlePos / angle);

        // The dead zone is scaled by the distance to the head. With the head 2 units away, a
        // cursor within 35 pixels of the centre selects nothing.
        if(Vector2.Distance(screenPos, mousePos) * Vector3.Distance(user.GetComponent<PlayerMovement>().Head.transform.position, wheelTransform.position) < 70)
            selectedOption = -1;

        if (selectedOption == -1)
            SelectedOption = null;

        for (int i = 0; i < Options.Count; i++)
        {
            if(i == selectedOption)
            {
                SelectedOption = Options[i];
                Options[i].BG.color = new Color(1, 1, 1, 1);
                // Each scale eases 10% of the way toward its target every frame, so highlights
                // grow and shrink smoothly.
                Options[i].transform.localScale = Vector3.Lerp(Options[i].transform.localScale, new Vector3(1.25f, 1.25f, 1.25f), 0.1f);
                CircleParts[i].transform.Find("BG").GetComponent<Image>().color = new Color(0, 0, 0, 0.8f);
                CircleParts[i].transform.Find("BG").localScale = Vector3.Lerp(CircleParts[i].transform.Find("BG").localScale, new Vector3(1.5f, 1.5f, 1.5f), 0.1f);
            }
            else
            {
                Options[i].BG.color = new Color(1, 1, 1, 0.3f);
                Options[i].transform.localScale = Vector3.Lerp(Options[i].transform.localScale, new Vector3(1, 1, 1), 0.1f);
                CircleParts[i].transform.Find("BG").GetComponent<Image>().color = new Color(0, 0, 0, 0.6f);
                CircleParts[i].transform.Find("BG").localScale = Vector3.Lerp(CircleParts[i].transform.Find("BG").localScale, new Vector3(1, 1, 1), 0.1f);
            }
        }

        if(Input.GetMouseButtonUp(0))
        {
            ClickEnd();
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if(!focus)
        {
            // Losing focus cancels, so no option fires while the app is in the background.
            ClickEnd(true);
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void Click()
    {
        Debug.Log("Start");
    }

    public void ClickEnd(bool cancelled = false)
    {
        // With nothing selected, or when cancelled, the station's pending craft is stopped
        // instead.
        if(SelectedOption && !cancelled)
        {
            BaseEventData bed = new BaseEventData(EventSystem.current);
            bed.selectedObject = gameObject;
            SelectedOption.Option.TriggeredFunctions.Invoke(bed);
        }else
        {
            workstation.StopCrafting(null);
        }
        // The wheel is single-use. The station's Argument is cleared, and the wheel is disabled
        // before destruction so Update does not run again.
        workstation.Argument = null;
        enabled = false;
        Destroy(gameObject);
    }
}
