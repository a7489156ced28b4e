/*
 * Stores a side quest's id and its three objective flags, each as 1 or 0, as one int array under
 * "SideQuestCompleted".
 */
using UnityEngine;

public class SideQuestLevelScript : LevelScript
{
    #region Methods
    protected void SaveObjectiveData(int id, bool objective0Completed, bool objective1Completed, bool objective2Completed)
    {
        PlayerPrefsX.SetIntArray("SideQuestCompleted", new int[] { id, objective0Completed ? 1 : 0, objective1Completed ? 1 : 0, objective2Completed ? 1 : 0});
    }
    #endregion
}
