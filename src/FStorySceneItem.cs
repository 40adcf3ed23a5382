/*
 * One serializable node of a story's scene tree. It links to its parent and its children, and its
 * horizontal and vertical depths place it on the story map.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FStorySceneItem
{
    public string id; //scene axes value
    public int order; //scene order on the UI
    public string naninovelScenario;
    public string description;
    public string previewImage;
    public string hint;

    public FStorySceneItem parentScene;
    public List<FStorySceneItem> childrenScene;
    public Texture2D previewTexture;
    public int horisontalDepth;
    public int verticalDepth;
}
