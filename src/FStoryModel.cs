using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One story line: its display data, scene tree and counts of total and passed scenes.
/// </summary>
[System.Serializable]
public class FStoryModel
{
    public string id;
    
    public int order;

    public bool isActive = true;

    public string naninovelScenario;

    /// <summary>
    /// Заголовок сюжетки на UI
    /// </summary>
    public string title;
    public string description;

    /// <summary>
    /// статистика открытых/закрытых сцен.
    /// Для самой сюжетки, если закрыты все сцены в ней, то Complete
    /// </summary>
    public int totalScenesCount;
    public int passedScenesCount;

    /// <summary>
    /// префаб древа сцен для отображения на кнопке сюжетки
    /// </summary>
    public GameObject previewsTreePrefab;

    /// <summary>
    /// local path to preview
    /// </summary>
    [HideInInspector]
    public string path;

    public Texture2D previewTexture;
    public Texture2D themeBackTexture;
    public float musicVolume = 1;
    public AudioClip music;



    /// <summary>
    /// Локальная дерево-структура сцен сюжетки для отображения
    /// </summary>
    [HideInInspector]
    public List<FStorySceneModel> devScenes = new List<FStorySceneModel>();

    //список всех сцен в json-файле
    //для обращения к родителю в дочерних сценах требуется информация о родителе. 
    //формируем лист id сцен в соответствии с порядком их обхода в дерева сюжетки
    //чтобы корректно собрать родителей дочерних сцен, в соответствии с разделами
    [HideInInspector]
    public List<string> previewsScenarioIds = new List<string>();

    [HideInInspector]
    public FStorySceneItem scenes;

    //по этой переменной будем создавать необходимую по длине сюжетки горизонталь 
    [HideInInspector]
    public int scenesDepth;

    /// <summary>
    /// The decrement cancels the increment made when the recursion enters the root, so the root
    /// keeps its stored horizontal depth.
    /// </summary>
    public void handleScenesParents()
    {
        if (this.scenes != null)
        {
            scenes.horisontalDepth--;
            recoursiveHandleScenesParents(scenes.childrenScene, scenes);
        }
    }

    /// <summary>
    /// Gives each child a depth one column to the right. With two or more children the first goes
    /// one row up and the rest one row down. scenesDepth ends as the depth of the last node
    /// visited.
    /// </summary>
    public void recoursiveHandleScenesParents(List<FStorySceneItem> childrenScene, FStorySceneItem parentScene)
    {
        parentScene.horisontalDepth++;
        scenesDepth = parentScene.horisontalDepth;

        if (childrenScene == null)
            return;

        int i = 0;

        childrenScene.ForEach(fStorySceneItem =>
        {
            fStorySceneItem.parentScene = parentScene;
            fStorySceneItem.horisontalDepth = parentScene.horisontalDepth;

            if (childrenScene.Count > 1)
            {
                if(i == 0)
                {
                    fStorySceneItem.verticalDepth = parentScene.verticalDepth + 1;
                }
                else
                {
                    fStorySceneItem.verticalDepth = parentScene.verticalDepth - 1;
                }
            }
            else
            {
                fStorySceneItem.verticalDepth = parentScene.verticalDepth;
            }



            recoursiveHandleScenesParents(fStorySceneItem.childrenScene, fStorySceneItem);
            // Counts every descendant, not the root, and adds to the existing value, so calling
            // this twice counts scenes twice.
            totalScenesCount++;


            i++;
        });
    }

    //находим и присваиваем тексутру сцене, если её еще нет
    public Texture2D getScenePreviewTexture(FStorySceneItem item)
    {
        if (item.previewTexture == null)
        {
            // Loads once and caches it on the item; later calls return the cached texture.
            item.previewTexture = GameResourses.LoadTexture(System.IO.Path.Combine(this.path, "Previews", item.previewImage + ".png"));
        }

        return item.previewTexture;
    }

    //сюжетка является entraypoint'ом (у неё есть naninovel-события)
    public bool isEntryScenary(string scenario)
    {
        // Throws if scenario is null.
        return scenario.Equals(naninovelScenario);
    }
}
