/*
 * Singleton HUD that, while a GameManager exists, copies its state into text each frame: time
 * left, an eased point total and three failure marks. It also toggles the loading and disconnect
 * pages.
 */
using TMPro;
using UnityEngine;

public class HUD : MonoBehaviour
{
    #region SINGLETON PATTERN
    public static HUD instance = null;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A duplicate destroys only this component and leaves its GameObject in place.
            Destroy(this);
        }
    }
    #endregion

    public TextMeshProUGUI timeRef, pointsRef, errorsRef;
    private float currentPoints;
    public bool Visible = true;

    public GameObject LoadingPage;

    public GameObject DisconnectPage;

    public DeathHUD deathHUD;

    // Start is called before the first frame update
    void Start()
    {
        SetHudVisible(Visible);
    }

    public void SetHudVisible(bool visible)
    {
        timeRef.enabled = visible;
        pointsRef.enabled = visible;
        errorsRef.enabled = visible;
        Visible = visible;
    }

    // Update is called once per frame
    void Update()
    {
        var gm = GameManager.instance;
        if (gm)
        {
            LoadingPage.SetActive(!gm.CanStartGame && !gm.GameStarted);
            DisconnectPage.SetActive(gm.GamePaused);
            int min = (int)(gm.timeLeft / 60);
            int sec = (int)(gm.timeLeft % 60);
            // Seconds get a leading zero, so 125 seconds left gives 2 and 5 and shows as 2:05.
            timeRef.text = min + ":" + (sec < 10 ? "0" : "") + sec;

            currentPoints = Mathf.Lerp(currentPoints, gm.points, 0.2f);
            // Lerp never quite reaches the target, so the total snaps to it once the gap is under
            // 2; from 0 toward 100 it shows 20, then 36. A drop in points snaps at once, because
            // the gap is negative.
            currentPoints = GameManager.instance.points - currentPoints < 2 ? GameManager.instance.points : currentPoints;
            pointsRef.text = ((int)currentPoints) + " P";
            errorsRef.text = "";
            for (int i = 0; i < gm.failedOrders; i++)
            {
                errorsRef.text += "x ";
            }
            // There are three slots in total, so 1 failure reads x - -. Past 3 failures this loop
            // adds nothing.
            for (int i = 0; i < (3 - gm.failedOrders); i++)
            {
                errorsRef.text += "- ";
            }
            errorsRef.text = errorsRef.text.TrimEnd();
        }
    }
}
