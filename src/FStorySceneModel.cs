/*
 * Plain holder pairing a scene id with its description.
 */
using UnityEngine;

public class FStorySceneModel
{
    public string id;
    public string description;
}
