/*
 * Holds game-wide data behind a static instance set in Awake: the level-name table, booster
 * products indexed by type and the story list. Awake fills these and sorts the stories by order.
 * getAllFStories returns that list when it has entries and otherwise builds it by scanning the
 * project's data folder for story JSON files and their scripts. instance is null until this
 * component's Awake has run.
 */
using Naninovel;
using SweetSugar.Scripts.GUI.Boost;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameResourses : MonoBehaviour
{
    public List<FStoryModel> fStories;
    public GameObject DevPanelPrefab;
    public GameObject BoosterStorePrefab;

    private static GameResourses _instance;
    
    /// <summary>
    /// Keys "Level 1" to "Level 102" plus "Level 6666", each mapped to its number: 103 entries.
    /// </summary>
    public Dictionary<string, int> allLevels = new Dictionary<string, int>();
    public List<BoostProduct> boostProducts;

    private Dictionary<BoostType, BoostProduct> boostProductsByType = new Dictionary<BoostType, BoostProduct>();

    public GameObject alertDialogPrefab;
    public GameObject settingsDialogPrefab;
    public GameObject DevTextPanelPrefab;
    void Awake()
    {
        _instance = this;

        for (int i = 1; i <= 102; i++)
        {
            allLevels.Add($"Level {i}", i);
        }
        allLevels.Add($"Level 6666", 6666);

        boostProducts.ForEach(product => {
            // Dictionary.Add throws on a repeated key, so two products with the same boostType
            // make Awake fail at that point.
            boostProductsByType.Add(product.boostType, product);
        });

        if(fStories != null)
        {
            // Sorts ascending by order; List.Sort is not stable, so stories with equal order may
            // not keep their relative positions.
            fStories.Sort((a, b) => {
                if (a.order > b.order)
                    return 1;
                if (a.order < b.order)
                    return -1;
                return 0;
            });
        }
    }

    public static GameResourses instance
    {
        get { return _instance; }
    }

    public List<FStoryModel> getAllFStories()
    {
        // A non-empty list is returned as it is, so files are scanned only when the list is null
        // or empty.
        if(fStories != null && fStories.Count > 0)
        {
            return fStories;
        }

        fStories = new List<FStoryModel>();

        try
        {
            // Searches every folder under Application.dataPath for files named exactly
            // FStoryData.json; each such file gives one story.
            string[] files = Directory.GetFiles(Application.dataPath, "FStoryData.json", SearchOption.AllDirectories);

            for(int indexFile = 0; indexFile < files.Length; ++indexFile)
            {
                string path = files[indexFile];

                try
                {

                    string jsonString = File.ReadAllText(path);

                    FStoryModel fStoryModel = JsonUtility.FromJson<FStoryModel>(jsonString);
                    if (fStoryModel.isActive == false)
                    {
                        // Inactive stories are skipped before anything else is loaded for them.
                        continue;
                    } 
                    fStoryModel.handleScenesParents();

                    // The story is added before its path, preview and scenes are filled, so an
                    // exception caught below leaves it in the list only partly set up.
                    fStories.Add(fStoryModel);

                    DirectoryInfo dirInfo = Directory.GetParent(path);
                    fStoryModel.path = dirInfo.FullName;
                    // The preview is preview.png beside the JSON file, or null when that file is
                    // missing or cannot be decoded.
                    fStoryModel.previewTexture = LoadTexture(Path.Combine(dirInfo.FullName, "preview.png"));

                    List<string> filesInDir = new List<string>(Directory.GetFiles(dirInfo.FullName));
                    for (int i = 0; i < filesInDir.Count; i++)
                    {
                        if (Path.GetExtension(filesInDir[i]) == ".nani")
                        {
                            // Turns the file path into a Resources path without extension: <data
                            // folder>/Resources/Stories/A/intro.nani becomes Stories/A/intro. If
                            // nothing loads, Resources.Load returns null, the call below throws
                            // NullReferenceException and the catch ends this story's scan.
                            Script loadedScript = Resources.Load<Script>(filesInDir[i].Replace("\\", "/").Replace(Application.dataPath + "/Resources/", "").Replace(".nani", ""));
                            // Each label in the script becomes one dev scene with the label as its
                            // id, which DevPanelView lists in its scene dropdown.
                            loadedScript.GetLables().ForEach(label =>
                            {
                                FStorySceneModel fStoryScene = new FStorySceneModel();
                                fStoryScene.id = label;
                                fStoryModel.devScenes.Add(fStoryScene);
                            });
                        }
                    }
                }catch(UnauthorizedAccessException)
                {
                    Debug.LogError("UnauthorizedAccessException");
                } catch(NullReferenceException)
                {
                    Debug.LogError("NullReferenceException");
                }
            }
            fStories.Sort((a, b) => {
                if (a.order > b.order)
                    return 1;
                if (a.order < b.order)
                    return -1;
                return 0;
            });
        }
        catch (DirectoryNotFoundException)
        {
            Debug.LogError("DirectoryNotFoundException in getAllFStories");
        }

        Debug.LogError("Returning allfstories " + fStories.Count);
        return fStories;
    }

    public static Texture2D LoadTexture(string FilePath)
    {

        // Load a PNG or JPG file from disk to a Texture2D
        // Returns null if load fails

        if (File.Exists(FilePath))
        {
            byte[] FileData = File.ReadAllBytes(FilePath);
            var Tex2D = new Texture2D(2, 2);           // Create new "empty" texture
            if (Tex2D.LoadImage(FileData))          // Load the imagedata into the texture (size is set automatically)
                return Tex2D;                 // If data = readable -> return texture
        }
        return null;                     // Return null if load failed
    }

    public FStoryModel getFStoryModelById(string id)
    {
        // Returns null when no story has that id.
        return fStories.Find(x => x.id == id);
    }

    public int getBoosterPrice(BoostType boostType)
    {
        BoostProduct boostProduct = getBoosterProduct(boostType);
        if(boostProduct != null)
        {
            return boostProduct.GemPrices;
        }
        // A type with no registered product costs 0.
        return 0;
    }

    public BoostProduct getBoosterProduct(BoostType boostType)
    {
        if (boostProductsByType.ContainsKey(boostType))
        {
            return boostProductsByType[boostType];  
        }
        return null;
    }
}
