using System.Collections.Generic;

/// <summary>
/// A story's saved progress: the scenarios opened in it and the count of passed scenes.
/// </summary>
[System.Serializable]
public class NovelData
{
    public string id;
    public List<string> openedScenaries = new List<string>();
    public int passedScenesCount;
}
