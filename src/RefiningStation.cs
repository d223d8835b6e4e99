/*
 * Workstation base whose targeted call makes one client count one refined material.
 */
using Mirror;
using UnityEngine;

public class RefiningStation : Workstation
{
    [TargetRpc]
    public void UpdateRefiningStat(NetworkConnection conn)
    {
        SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.MaterialsRefined, 1);
    }
}
