/*
 * Base for every scene test: each instance gets its own temporary save folder, builds the scene in
 * its constructor, can rebuild it on the same folder with restart, and deletes the folder on
 * Dispose. The helpers reach static singletons such as GameController.instance and Engine
 * services, so running tests in parallel is disabled for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using Naninovel;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in the scene that the start builds, with a save folder of its own.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets a new empty folder.
    /// </summary>
    protected readonly string save = Directory.CreateTempSubdirectory().FullName;

    readonly bool sceneStories;

    protected SceneTest(bool sceneStories = false)
    {
        // Must be set before restart, because restart passes it to the builder.
        this.sceneStories = sceneStories;
        restart();
    }

    protected void restart()
    {
        // Building on the same save path is what lets a rebuilt scene read back what the previous
        // build persisted; the single frame lets the new scene run its startup.
        SceneBuilder.Build(Host.findAssets(), save, sceneStories);
        SceneRunner.Frames(1);
    }

    public void Dispose() => Directory.Delete(save, true);

    protected static GameController game => GameController.instance;
    protected static IScriptPlayer novel => Engine.GetService<IScriptPlayer>();
    /// <summary>
    /// The cast fails unless the line being played is a label line; the result reads as script
    /// name, a dot, then label text, e.g. "Lighthouse_Start.tower".
    /// </summary>
    protected static string label => novel.PlayedScript.name + "." + ((LabelScriptLine)novel.PlayedScript.Lines[novel.PlayedIndex]).LabelText;
    protected static void frames(int count) => SceneRunner.Frames(count);
    protected static GameObject find(string path) => Host.Find(path);
    protected static string text(string path) => find(path).GetComponent<TextMeshProUGUI>().text;
    /// <summary>
    /// Gives null when the animator has no state recorded for the layer.
    /// </summary>
    protected static string state(Animator animator, int layer = 0) => animator.states.TryGetValue(layer, out string s) ? s : null;

    protected static void run(string commands)
    {
        // Each line is trimmed and run on its own; any non-empty result from Host.Run fails the
        // test at that line.
        foreach (string line in commands.Split('\n'))
            Assert.Equal("", Host.Run(line.Trim()));
    }

    /// <summary>
    /// Single throws when no story has the id or when more than one does.
    /// </summary>
    protected static FStoryModel story(string id) => GameResourses.instance.getAllFStories().Single(s => s.id == id);
}
