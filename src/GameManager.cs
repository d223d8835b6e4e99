// =======================================================
// GameManager.cs
//
// This file stores primary functions that are used
// in the level adventure.
// =======================================================

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirror;
using System;

public class GameManager : NetworkBehaviour
{
    /// <summary>
    /// Reassigned in Awake and again on every Update.
    /// </summary>
    public static GameManager instance;

    public LevelData levelData;
    
    [SyncVar]
    public bool CanStartGame;
    [SyncVar]
    public bool GameStarted;
    
    bool GameCompleted;
    bool GameWon;

    [SyncVar]
    [HideInInspector]
    public bool ReturningToLobby;

    [SyncVar]
    public float timeLeft;
    float timePassed;

    [SyncVar]
    public float points;

    [SyncVar]
    public int failedOrders;

    [HideInInspector]
    public bool InOptions;

    [SyncVar]
    public bool GamePaused;

    private OrderManager refOrderManager;

    

    /// <summary>
    /// Fetched lazily from NetworkCommands.instance and cached. Unity's null check fetches it again
    /// if the cached one was destroyed.
    /// </summary>
    public OrderManager orderManager
    {
        get 
        {
            if (refOrderManager != null) return refOrderManager;
            refOrderManager = NetworkCommands.instance.GetComponent<OrderManager>();
            return refOrderManager;
        }
    }

    public Action<OrderData, bool, float> OnOrderCompleted;

    /// <summary>
    /// Schedule keyed by whole seconds since the start; each key is removed once its orders spawn.
    /// </summary>
    public Dictionary<int, List<Order>> Orders;

    public OrderList[] orderList; 

    /// <summary>
    /// InitializeGameMode must run first because it chooses which levelData is used.
    /// GenerateOrderList then builds its own schedule by calling InitializeOrders again.
    /// </summary>
    private void Awake()
    {
        instance = this;
        InitializeGameMode();
        orderList = levelData.GenerateOrderList();
    }

    private void Start()
    {
        // The level hookup waits one second; player placement waits one frame's delta time.
        Invoke("InitializeLevel", 1f);
        Invoke("InitializePlayer", Time.deltaTime);
    }

    private void InitializeLevel()
    {
        NetworkCommands.instance.LevelCompleted += ReturnToLobby;
    }

    public Transform[] SpawnLocations;

    /// <summary>
    /// playerIndex must fall within SpawnLocations.
    /// </summary>
    void InitializePlayer()
    {
        Transform t = SpawnLocations[
            NetworkCommands.instance.GetComponent<RoomPlayer>().playerIndex];

        NetworkCommands.instance.transform.position = t.position;
        NetworkCommands.instance.transform.rotation = t.rotation;
    }

    public void InitializeGameMode()
    {
        OnOrderCompleted += HandleOrderCompleted;
        // The network manager's level data wins when one exists; otherwise the inspector value is
        // kept.
        levelData = GameNetworkManager.instance != null ? 
            GameNetworkManager.instance.levelData : levelData;
        Debug.Log(levelData);
        Orders = levelData.InitializeOrders();
        timeLeft = levelData.LevelTime;
        ReturningToLobby = false;
        allPlayerStats = new Dictionary<string, PlayerStats>();
    }

    public void StartGame()
    {
        if (!CanStartGame) return;

        GameStarted = true;
    }

    private void Update()
    {
        instance = this;

        // Only the server advances the game; clients just refresh instance.
        if (!isServer)
        {
            return;
        }

        // Before the start, CanStartGame becomes true once every RoomPlayer has LoadedIn. With no
        // RoomPlayers found it is also true.
        if (!GameStarted && !CanStartGame)
        {
            bool CanStart = true;

            RoomPlayer[] Players = FindObjectsOfType<RoomPlayer>();
            foreach (RoomPlayer player in Players)
            {
                if (!player.LoadedIn)
                    CanStart = false;
            }
            CanStartGame = CanStart;
        }

        // Holding LeftShift and pressing RightShift forces the game to start on the server.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.RightShift))
        {
            if (!GameStarted)
            {
                CanStartGame = true;
                StartGame();
            }
        }

        if (GameStarted)
        {
            if (!GameCompleted)
            {
                timeLeft = (timeLeft > 0f) ? (timeLeft - Time.deltaTime) : 0f;
                timePassed += Time.deltaTime;
                // The key is timePassed truncated, so 12.4 seconds looks up key 12. Removing the
                // key afterwards makes each batch spawn once.
                if(Orders.ContainsKey((int)timePassed))
                {
                    foreach (var order in Orders[(int)timePassed])
                    {
                        orderManager.SpawnOrder(order);
                    }
                    Orders.Remove((int)timePassed) ;
                }
                // Running out of time ends the level as a win.
                if (timeLeft <= 0f && !GameCompleted)
                {
                    GameCompleted = true;
                    GameWon = true;
                    NetworkCommands.instance.InvokeLevelCompleted();
                    Debug.Log("Level Done");
                }
            }
        }
    }

    public void PauseGame()
    {
        GamePaused = true;
        Time.timeScale = 0f;
        Cursor.lockState = CursorLockMode.None;
    }

    public void UnPauseGame()
    {
        GamePaused = false;
        Time.timeScale = 1f;
    }


    /// <summary>
    /// A score of 0.5 or less counts as a failure, with a popup only when completed is true. A
    /// failed key order jumps straight to three failures. A success adds score times 100 points, so
    /// 0.8 gives 80 points and an "80%" popup.
    /// </summary>
    public void HandleOrderCompleted(OrderData orderData, bool completed, float score)
    {
        if (score <= 0.50f)
        {
            if (completed)
                NetworkCommands.instance.ShowNetworkPopup(((int)(score * 100)).ToString() +
                    "%, <color=red>Failed " + (orderData.keyOrder ? "Key " : "") + "Order</color>. Less than 50% accurate", 1f);
            failedOrders++;
            if (orderData.keyOrder)
                failedOrders = 3;
        }
        else
        {
            // if successful
            NetworkCommands.instance.ShowNetworkPopup(((int)(score * 100)).ToString() + "%, <color=green>Order Completed</color>", 1f);
            points += (score)*100;
        }

        // Three failures end the level as a loss, only if it has not already completed.
        if(failedOrders >= 3 && !GameCompleted)
        {
            GameWon = false;
            GameCompleted = true;
            NetworkCommands.instance.InvokeLevelCompleted();
        }
    }

    /// <summary>
    /// Opens the menu only when not already in options, and closes it only when in options. Nothing
    /// happens when no OptionsMenu exists.
    /// </summary>
    public void SetOptions(bool enable)
    {
        OptionsMenu Opts = FindObjectOfType<OptionsMenu>();
        if (Opts != null)
        {
            if (enable && !InOptions)
            {
                Opts.OpenOptionsMenu();
            }
            else
            {
                if (InOptions)
                    Opts.CloseOptionsMenu();
            }
        }
    }

    /// <summary>
    /// The comparisons are strict. With thresholds 150, 300 and 450, exactly 300 points gives 1
    /// star and 301 gives 2.
    /// </summary>
    public int CalculateResult()
    {
        if (points > levelData.starThresholds.z)
            return 3;
        if (points > levelData.starThresholds.y)
            return 2;
        if (points > levelData.starThresholds.x)
            return 1;
        return 0;
    }

    /// <summary>
    /// Unsubscribes first so a later LevelCompleted event does not call it again. Progression is
    /// saved with level number, player count and stars. Without a result menu the server shows a
    /// popup and returns at once; otherwise the menu's ReturnAction triggers Return.
    /// </summary>
    public void ReturnToLobby()
    {
        NetworkCommands.instance.LevelCompleted -= ReturnToLobby;
        ReturningToLobby = true;

        ResultMenu resultMenu = FindObjectOfType<ResultMenu>();
        if (resultMenu)
        {

            StartCoroutine(resultMenu.OpenResultMenu(isServer, 1f));
            resultMenu.ReturnAction += Return;
        }
        
        SaveData.instance.progressionData.UpdateLevelProgression(
            GameNetworkManager.instance.LevelNumber, GameNetworkManager.instance.RoomPlayers.Count, 
            CalculateResult());
        SaveData.instance.progressionData.SaveData();

        SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.TotalStarsEarned, CalculateResult());
        SaveData.instance.playerStats.SaveData();

        

        if(resultMenu == null && isServer)
        {
            NetworkCommands.instance.ShowNetworkPopup((GameWon ? "You Win!" : "You Lost!"), 0.5f);
            Return(null);
        }
    }

    /// <summary>
    /// Asks the local RoomPlayer to prepare, then has the network manager return to the lobby two
    /// seconds later.
    /// </summary>
    void Return(ResultMenu resultMenu)
    {

        if(resultMenu)
            resultMenu.ReturnAction -= Return;

        NetworkCommands.instance.GetComponent<RoomPlayer>().CmdPrepareToReturnToLobby();
        GameNetworkManager.instance.Invoke("ReturnToLobby", 2f);
       
    }

    public Dictionary<string, PlayerStats> allPlayerStats;

    /// <summary>
    /// Dictionary.Add throws if the same name is reported twice.
    /// </summary>
    public void UpdatePlayerStats(string name, PlayerStats stats)
    {
        allPlayerStats.Add(name, stats);
    }
}
