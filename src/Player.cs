using System.Collections.Generic;
using SweetSugar.Scripts.GUI.Boost;
using UnityEngine;

/// <summary>
/// The player's coins, boosters and story progress, kept in PlayerPrefs so a restart reads them back.
/// </summary>
public class Player
{
    public event System.Action onNovelPassedScenesCountChange;
    public event System.Action onBoostersChange;

    [System.Serializable]
    private class SaveData
    {
        public List<NovelData> novels = new List<NovelData>();
        public string lastOpenedStoryId;
        public bool allScenariesOpened;
    }

    private SaveData data = new SaveData();

    public int coins
    {
        get { return PlayerPrefs.GetInt("coins"); }
        set { PlayerPrefs.SetInt("coins", value); }
    }

    public bool allScenariesOpened
    {
        get { return data.allScenariesOpened; }
        set { data.allScenariesOpened = value; saveNovelsData(); }
    }

    public void readData()
    {
        if (PlayerPrefs.HasKey("novels"))
        {
            data = JsonUtility.FromJson<SaveData>(PlayerPrefs.GetString("novels"));
        }
    }

    /// <summary>
    /// Also tells the listeners that a passed count may have changed.
    /// </summary>
    public void saveNovelsData()
    {
        PlayerPrefs.SetString("novels", JsonUtility.ToJson(data));
        onNovelPassedScenesCountChange?.Invoke();
    }

    /// <summary>
    /// Returns null for a story with no saved progress.
    /// </summary>
    public NovelData getNovelData(string storyId)
    {
        return data.novels.Find(x => x.id == storyId);
    }

    public int getPassedScenesCount(string storyId)
    {
        NovelData novelData = getNovelData(storyId);
        return novelData == null ? 0 : novelData.passedScenesCount;
    }

    /// <summary>
    /// A null scenario only saves the count. The story becomes the last opened one.
    /// </summary>
    public void saveScenarioToOpened(string storyId, string scenario, int passedScenesCount)
    {
        NovelData novelData = getNovelData(storyId);
        if (novelData == null)
        {
            novelData = new NovelData { id = storyId };
            data.novels.Add(novelData);
        }
        if (scenario != null && !novelData.openedScenaries.Contains(scenario))
        {
            novelData.openedScenaries.Add(scenario);
        }
        novelData.passedScenesCount = passedScenesCount;
        data.lastOpenedStoryId = storyId;
        saveNovelsData();
    }

    public bool isScenaryOpened(string storyId, string scenario)
    {
        NovelData novelData = getNovelData(storyId);
        return allScenariesOpened || (novelData != null && novelData.openedScenaries.Contains(scenario));
    }

    public string getLastOpenedStoryId()
    {
        return data.lastOpenedStoryId;
    }

    /// <summary>
    /// Drops the story progress; coins and boosters stay.
    /// </summary>
    public void dropData()
    {
        data.novels.Clear();
        saveNovelsData();
    }

    // Boosters are kept under the booster's name, where Sweet Sugar's booster icons read them.
    public int getBooster(BoostType type)
    {
        return PlayerPrefs.GetInt(type.ToString());
    }

    public void changeBooster(BoostType type, int count)
    {
        PlayerPrefs.SetInt(type.ToString(), getBooster(type) + count);
        onBoostersChange?.Invoke();
    }

    public void dropBoosters()
    {
        foreach (BoostType type in System.Enum.GetValues(typeof(BoostType)))
        {
            PlayerPrefs.SetInt(type.ToString(), 0);
        }
        onBoostersChange?.Invoke();
    }
}
