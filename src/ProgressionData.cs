/*
 * Best star counts per level, split by group size into solo, band and party, plus a
 * first-time-player flag, stored as JSON under "ProgressionData". UpdateLevelProgression appends a
 * zeroed entry for a level not seen before, then raises the matching count. The getters find
 * entries by level number with linear scans.
 */
using UnityEngine;
using System;

[Serializable]
public class ProgressionData : IFileData
{
    [Serializable]
    public class LevelProgression
    {
        public int levelNumber;
        public int soloStars;
        public int bandStars;
        public int partyStars;

        public LevelProgression(int levelNumber, int soloStars, int bandStars, int partyStars)
        {
            this.levelNumber = levelNumber;
            this.soloStars = soloStars;
            this.bandStars = bandStars;
            this.partyStars = partyStars;
        }
    }

    public bool FirstTimePlayer = true;

    /// <summary>
    /// Default is a single zero-star entry for level 1; loading replaces the whole array.
    /// </summary>
    public LevelProgression[] levelProgression =
    {
        new (1, 0, 0, 0)
    };

    public void LoadData()
    {
        if (SaveSystem.FileExists("ProgressionData"))
        {
            ProgressionData LoadedData = SaveSystem.Load<ProgressionData>("ProgressionData");
            FirstTimePlayer = LoadedData.FirstTimePlayer;
            levelProgression = LoadedData.levelProgression;
        }
        else Debug.Log("Cannot find ProgressionData save file");
    }


    public void SaveData()
    {
        SaveSystem.Save(this, "ProgressionData");
    }

    public void UpdateLevelProgression(int levelNumber, int playerCount, int stars)
    {
        // New levels are appended at the end, so array order follows first play, not level number.
        bool hasEntry = false;

        foreach (LevelProgression lp in levelProgression)
        {
            if(lp.levelNumber == levelNumber) hasEntry = true;
        }

        if (!hasEntry)
        {
            LevelProgression newLevelProgression = new(levelNumber, 0, 0, 0);
            levelProgression = AddItemToArray(levelProgression, newLevelProgression);
        }


        foreach (LevelProgression lp in levelProgression)
        {
            if(lp.levelNumber == levelNumber)
            {
                // Clamp(stars, current, 4) keeps the best result, capped at 4. With 2 stored, 3
                // stars gives 3, 1 gives 2 and 6 gives 4. Four or more players count as party, two
                // or three as band, otherwise solo.
                if (playerCount > 3) lp.partyStars = Mathf.Clamp(stars, lp.partyStars, 4);
                else if (playerCount > 1) lp.bandStars = Mathf.Clamp(stars, lp.bandStars, 4);
                else lp.soloStars = Mathf.Clamp(stars, lp.soloStars, 4);
                
                // Stops at the first matching entry.
                return;
            }
        }
    }

    public LevelProgression GetLevelProgression(int levelNumber)
    {
        for (int i = 0; i < levelProgression.Length; i++)
        {
            if (levelProgression[i].levelNumber == levelNumber) return levelProgression[i];
        }
        // Unknown levels give null here.
        return null;
    }

    public int GetLevelProgressionStars(int levelNumber, int playerCount)
    {
        for (int i = 0; i < levelProgression.Length; i++)
        {
            if (levelProgression[i].levelNumber == levelNumber) 
            {
                if (playerCount > 3) return levelProgression[i].partyStars;
                else if (playerCount > 1) return levelProgression[i].bandStars;
                else return levelProgression[i].soloStars;
            }
        }
        // Unknown levels read as 0 stars here.
        return 0;
    }

    public LevelProgression[] AddItemToArray(LevelProgression[] original, LevelProgression itemToAdd)
    {
        // Copies into an array one longer, so the caller must store the returned array.
        LevelProgression[] newLevelProgression = new LevelProgression[original.Length + 1];
        for (int i = 0; i < original.Length; i++)
        {
            newLevelProgression[i] = original[i];
        }
        newLevelProgression[^1] = itemToAdd;
        return newLevelProgression;
    }
}
