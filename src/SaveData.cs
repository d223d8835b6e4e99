/*
 * Keeps a single persistent holder of the three save records. The first instance sets the static
 * instance, creates and loads each record, and survives scene changes, while later copies remove
 * themselves. SaveGame writes all three records and runs on application quit.
 */
using UnityEngine;

public class SaveData : MonoBehaviour
{

    public static SaveData instance;
    public PlayerPrefs playerPrefs;
    public ProgressionData progressionData;
    public PlayerStats playerStats;

    // Start is called before the first frame update
    void Start()
    {

    }

    private void Awake()
    {
        if (instance == null)
        {
            // Loading happens in Awake, so the data is ready before Start runs on objects in the
            // same scene.
            instance = this;
            playerPrefs = new PlayerPrefs();
            playerPrefs.LoadData();
            progressionData = new ProgressionData();
            progressionData.LoadData();
            playerStats = new PlayerStats();
            playerStats.LoadData();
            DontDestroyOnLoad(this);
        }
        else
        {
            // Destroys only this component, leaving its GameObject in place.
            Destroy(this);
        }
    }

    public void SaveGame()
    {
        playerPrefs.SaveData();
        progressionData.SaveData();
        playerStats.SaveData();
    }

    private void OnApplicationQuit()
    {
        SaveGame();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
