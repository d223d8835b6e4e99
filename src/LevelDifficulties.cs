/*
 * Holds one LevelData asset each for solo, duo and party play.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Levels/LevelDifficulties")]
public class LevelDifficulties : ScriptableObject
{
    public LevelData SoloLevelData;
    public LevelData DuoLevelData;
    public LevelData PartyLevelData;
}
