/*
 * Ten named counters for a player's lifetime totals, stored as JSON under "PlayerStatsData".
 * LoadData rebuilds each counter from its saved value, treating a missing one as 0. With no file
 * it creates zeroed counters and writes the file at once. PackPlayerStats indexes the counters by
 * ID, and UpdateStatistic adds to a value in place; nothing is written until SaveData runs.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class PlayerStats : IFileData
{
    [Serializable]
    public class PlayerStatistic
    {
        [HideInInspector]
        public string ID;
        public float value;
        [HideInInspector]
        public float startValue;

        public PlayerStatistic()
        {
            // Placeholder ID for a statistic built without arguments.
            ID = "NULL";
            value = 0;
            startValue = 0;
        }

        public PlayerStatistic(string ID, float value)
        {
            this.ID = ID;
            this.value = value;
            startValue = this.value;
        }

        public float GetStartValue() { return startValue; }
    }

    public PlayerStatistic OrdersCompleted;
    public PlayerStatistic OrdersManaged;
    public PlayerStatistic ComponentsCrafted;
    public PlayerStatistic ComponentsConnected;
    public PlayerStatistic ComponentsDisconnected;
    public PlayerStatistic RawMaterialsGathered;
    public PlayerStatistic MaterialsRefined;
    public PlayerStatistic Throws;
    public PlayerStatistic Faints;
    public PlayerStatistic TotalStarsEarned;

    public void LoadData()
    {
        if (SaveSystem.FileExists("PlayerStatsData"))
        {
            PlayerStats LoadedData = SaveSystem.Load<PlayerStats>("PlayerStatsData");

            // IDs come from these literals rather than the file, and each startValue becomes the
            // loaded total.
            OrdersCompleted = new PlayerStatistic("OrdersCompleted", LoadStatistic(LoadedData.OrdersCompleted));
            OrdersManaged = new PlayerStatistic("OrdersManaged", LoadStatistic(LoadedData.OrdersManaged));
            ComponentsCrafted = new PlayerStatistic("ComponentsCrafted", LoadStatistic(LoadedData.ComponentsCrafted));
            ComponentsConnected = new PlayerStatistic("ComponentsConnected", LoadStatistic(LoadedData.ComponentsConnected));
            ComponentsDisconnected = new PlayerStatistic("ComponentsDisconnected", LoadStatistic(LoadedData.ComponentsDisconnected));
            RawMaterialsGathered = new PlayerStatistic("RawMaterialsGathered", LoadStatistic(LoadedData.RawMaterialsGathered));
            MaterialsRefined = new PlayerStatistic("MaterialsRefined", LoadStatistic(LoadedData.MaterialsRefined));
            Throws = new PlayerStatistic("Throws", LoadStatistic(LoadedData.Throws));
            Faints = new PlayerStatistic("Faints", LoadStatistic(LoadedData.Faints));
            TotalStarsEarned = new PlayerStatistic("TotalStarsEarned", LoadStatistic(LoadedData.TotalStarsEarned));

        }
        else
        {
            OrdersCompleted = new PlayerStatistic("OrdersCompleted", 0);
            OrdersManaged = new PlayerStatistic("OrdersManaged", 0);
            ComponentsCrafted = new PlayerStatistic("ComponentsCrafted", 0);
            ComponentsConnected = new PlayerStatistic("ComponentsConnected", 0);
            ComponentsDisconnected = new PlayerStatistic("ComponentsDisconnected", 0);
            RawMaterialsGathered = new PlayerStatistic("RawMaterialsGathered", 0);
            MaterialsRefined = new PlayerStatistic("MaterialsRefined", 0);
            Throws = new PlayerStatistic("Throws", 0);
            Faints = new PlayerStatistic("Faints", 0);
            TotalStarsEarned = new PlayerStatistic("TotalStarsEarned", 0);
            // The first run writes zeroed totals immediately, so the next LoadData finds a file.
            SaveSystem.Save(this, "PlayerStatsData");
            Debug.Log("Cannot find PlayerStatsData save file");
        }

    }

    public float LoadStatistic(PlayerStatistic playerStatistic)
    {
        // A null statistic counts as 0.
        if (playerStatistic == null) return 0;
        return playerStatistic.value;
    }

    public void SaveData()
    {
        SaveSystem.Save(this, "PlayerStatsData");
    }

    public Dictionary<string, PlayerStatistic> PackPlayerStats()
    {
        Dictionary<string, PlayerStatistic> stats = new();

        AddStatToDict(stats, OrdersCompleted);
        AddStatToDict(stats, OrdersManaged);
        AddStatToDict(stats, ComponentsCrafted);
        AddStatToDict(stats, ComponentsConnected);
        AddStatToDict(stats, ComponentsDisconnected);
        AddStatToDict(stats, RawMaterialsGathered);
        AddStatToDict(stats, MaterialsRefined);
        AddStatToDict(stats, Throws);
        AddStatToDict(stats, Faints);
        AddStatToDict(stats, TotalStarsEarned);

        return stats;
    }

    public void AddStatToDict(Dictionary<string, PlayerStatistic> stats, PlayerStatistic playerStat)
    {
        // LoadData must run first, since a null statistic fails when its ID is read; a repeated ID
        // would make Dictionary.Add throw.
        stats.Add(playerStat.ID, playerStat);
    }

    public void UpdateStatistic(PlayerStatistic statistic, float addedValue)
    {
        statistic.value += addedValue;
    }
}
