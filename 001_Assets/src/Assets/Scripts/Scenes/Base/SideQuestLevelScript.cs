using UnityEngine;

public class SideQuestLevelScript : LevelScript
{
    #region Methods
    protected void SaveObjectiveData(int id, bool b0, bool b1, bool b2)
    {
        PlayerPrefsX.SetIntArray("SideQuestCompleted", new int[] { id, b0 ? 1 : 0, b1 ? 1 : 0, b2 ? 1 : 0});
    }
    #endregion
}
