/*
 * Shows a faint panel with a message and a whole-second countdown, read each frame from the
 * player's deathTime, and hides it once that value reaches zero or below.
 */
using AK.Wwise;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeathHUD : MonoBehaviour
{
    public GameObject Panel;

    public TextMeshProUGUI DeathText;

    public TextMeshProUGUI DeathTimer;

    PlayerControl pc;

    bool Dead;

    public void SetDeathHUD(string text, PlayerControl pc)
    {
        DeathText.text = text;
        this.pc = pc;

        Dead = true;
        Panel.SetActive(true);

    }

    // Update is called once per frame
    void Update()
    {
        if(Dead)
        {
            // The cast truncates, so 2.7 seconds shows as 2.
            DeathTimer.text = ((int)pc.deathTime).ToString();

            if(pc.deathTime <= 0)
            {
                Panel.SetActive(false);

                Dead = false;
            }
        }
    }


}
