/*
 * Static on/off flags shared app-wide, plus an instance id.
 */
using UnityEngine;

public class FStoryConstants
{
    public string id;
    public static bool marmaladeEnabled;
    public static bool packageEnabled;
    public static bool tutorEnabled;
}
