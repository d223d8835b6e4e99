/*
 * End-of-round screen, run as a coroutine after a delay. It unlocks the cursor and shows three
 * stars, a difficulty label based on the room's player count, and six per-role awards. Each award
 * goes to the player with the largest gain in one statistic. While the panel is visible, Update
 * eases the shown points toward the game's total. On clients that are not the server the return
 * button is disabled; pressing it on the host calls ReturnAction with this menu.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultMenu : MonoBehaviour
{
    public GameObject Panel;

    public Transform StarContainer;

    public GameObject StarPrefab;

    public Button returnButton;

    public TextMeshProUGUI TitleText;

    public TextMeshProUGUI PointsText;

    public TextMeshProUGUI DifficultyText;

    float points;

    [Space]
    public TextMeshProUGUI ReceptionistText;
    public TextMeshProUGUI CrafterText;
    public TextMeshProUGUI RefinerText;
    public TextMeshProUGUI GathererText;
    public TextMeshProUGUI AssemblerText;
    public TextMeshProUGUI FaintsText;

    public System.Action<ResultMenu> ReturnAction;

    private void Awake()
    {
        Panel.SetActive(false);
    }

    private void Start()
    {

    }

    private void Update()
    {
        if (Panel.activeSelf)
        {
            // Moves 10% of the remaining gap each frame and snaps once within 1, so the counter
            // lands exactly on the total. Example: from 0 toward 100 it reads 10, 19, 27. If the
            // total is below the shown value, the difference is negative and it snaps at once.
            points = Mathf.Lerp(points, GameManager.instance.points, 0.1f);

            points = (GameManager.instance.points - points < 1) ? GameManager.instance.points : points;
            PointsText.text = ((int)points).ToString();
        }
    }          

    public IEnumerator OpenResultMenu(bool isServer, float delay)
    {
        yield return new WaitForSeconds(delay);


        Cursor.lockState = CursorLockMode.None;

        Panel.SetActive(true);

        int starCount = GameManager.instance.CalculateResult();
        // Only a zero-star result changes the title; otherwise TitleText keeps its existing text.
        if (starCount == 0)
        {
            TitleText.text = "Oh No...";
        }

        int playerCount = GameNetworkManager.instance.RoomPlayers.Count;

        // More than 3 players gives Party, 2 or 3 gives Band, and 1 or 0 gives Solo.
        if (playerCount > 3)
        {
            DifficultyText.text = "Party";
        }
        else if (playerCount > 1)
        {
            DifficultyText.text = "Band";
        }
        else
        {
            DifficultyText.text = "Solo";
        }

        // Always creates three stars. The first starCount stars animate in 0.3 seconds apart,
        // starting at 0.2 seconds (0.2, 0.5, 0.8). The rest have their fill hidden, and a count
        // above 3 fills all three.
        for (int i = 0; i < 3; i++)
        {
            GameObject star = Instantiate(StarPrefab, StarContainer);

            if (starCount > i)
            {
                star.GetComponent<ResultStar>().Invoke("PlayAnimation", 0.2f + i * 0.3f);
            }
            else
            {
                star.GetComponent<ResultStar>().SetFillImage(false);
            }

        }

        // The local player's saved statistic only supplies the ID to match; the compared values
        // come from allPlayerStats.
        KeyValuePair<string, float> MostOrdersManaged = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.OrdersManaged);
        SetStatText(ReceptionistText, MostOrdersManaged.Key, "Receptionist", "Orders Managed", MostOrdersManaged.Value);

        KeyValuePair<string, float> MostComponentsCrafted = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.ComponentsCrafted);
        SetStatText(CrafterText, MostComponentsCrafted.Key, "Crafter", "Components Crafted", MostComponentsCrafted.Value);


        KeyValuePair<string, float> MostMaterialsRefined = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.MaterialsRefined);
        SetStatText(RefinerText, MostMaterialsRefined.Key, "Refiner", "Materials Refined", MostMaterialsRefined.Value);

        KeyValuePair<string, float> MostRawMaterialsGathered = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.RawMaterialsGathered);
        SetStatText(GathererText, MostRawMaterialsGathered.Key, "Gatherer", "Materials Gathered", MostRawMaterialsGathered.Value);

        KeyValuePair<string, float> MostComponentsConnected = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.ComponentsConnected);
        SetStatText(AssemblerText, MostComponentsConnected.Key, "Assembler", "Connections", MostComponentsConnected.Value);


        KeyValuePair<string, float> MostFaints = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.Faints);
        SetStatText(FaintsText, MostFaints.Key, "Most Clumsy", "Faints", MostFaints.Value);


        // Only the host can trigger the return, so clients see a waiting label on a disabled
        // button.
        if(!isServer)
        {
            SetReturnButton("Waiting on host", false);

        }

    }

    public void InvokeReturnAction()
    {
        // The button is disabled before the callback so it cannot be pressed twice.
        SetReturnButton("Returning...", false);

        ReturnAction?.Invoke(this);

    }

    void SetReturnButton(string text, bool interactable)
    {
        returnButton.GetComponentInChildren<TextMeshProUGUI>().text = text;
        returnButton.interactable = interactable;


    }

    /// <summary>
    /// Scans each player's packed statistics for the one with the matching ID and keeps the player
    /// with the largest gain over its start value. Ties keep the first player found, because the
    /// comparison is strict. Starting from -1 lets a zero gain still win, and an empty dictionary
    /// returns an empty name with -1.
    /// </summary>
    public KeyValuePair<string, float> GetMaxValue(Dictionary<string, PlayerStats> stats, PlayerStats.PlayerStatistic targetStatistic)
    {
        string player = "";
        float mostStat = -1;

        foreach(KeyValuePair<string, PlayerStats> playerStats in stats)
        {

            foreach (KeyValuePair<string, PlayerStats.PlayerStatistic> stat in playerStats.Value.PackPlayerStats())
            {
                if (stat.Value.ID == targetStatistic.ID && stat.Value.value - stat.Value.GetStartValue() > mostStat)
                {
                    Debug.Log(stat.Value.value.ToString() + " | " + stat.Value.GetStartValue().ToString());
                    mostStat = stat.Value.value - stat.Value.GetStartValue();
                    player = playerStats.Key;
                    // Leaves this player's list once their matching statistic has taken the lead.
                    break;
                }
            }
        }

        return new KeyValuePair<string, float>(player, mostStat);

    }


    void SetStatText(TextMeshProUGUI statText, string playerName, string title, string achievementString, float value)
    {
        statText.text = title + " - " + playerName;
        // The count goes into the first child's text, so 12 with Faints reads "12 Faints".
        statText.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = value.ToString() + " " + achievementString;
    }

}
