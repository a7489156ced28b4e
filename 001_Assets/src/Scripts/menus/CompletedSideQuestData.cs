using System.Collections.Generic;

/// <summary>
/// The saved result of a played side quest: which of its three objectives were completed.
/// Kept in "CompletedSideQuestData" as an int array of (id, objective 0, 1, 2) groups,
/// the shape a side quest level reports its result in ("SideQuestCompleted").
/// </summary>
public class CompletedSideQuestData
{
    public int Id;
    public bool[] CompletedObjectives = new bool[3];

    private static List<CompletedSideQuestData> data = new List<CompletedSideQuestData>();

    public static void LoadData()
    {
        data.Clear();

        int[] saved = PlayerPrefsX.GetIntArray("CompletedSideQuestData");
        for (int i = 0; i + 3 < saved.Length; i += 4)
        {
            CompletedSideQuestData d = new CompletedSideQuestData();
            d.Id = saved[i];
            d.CompletedObjectives = new bool[] { saved[i + 1] != 0, saved[i + 2] != 0, saved[i + 3] != 0 };
            data.Add(d);
        }
    }

    /// <summary>
    /// The result saved for a side quest, or null when it was never completed.
    /// </summary>
    public static CompletedSideQuestData GetDataById(int id)
    {
        return data.Find(x => x.Id == id);
    }
}
