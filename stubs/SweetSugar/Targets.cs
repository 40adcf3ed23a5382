// Stand-in for the Sweet Sugar match-3 kit: levels read from Assets/Resources/Levels/Level_<n>.json, their goals,
// blocks and boosters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SweetSugar.Scripts.TargetScripts.TargetSystem;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SweetSugar.Scripts.TargetScripts.TargetSystem
{
    /// <summary>
    /// A goal: the items still to collect of each kind, out of destAmount in all.
    /// </summary>
    public class Target
    {
        public int destAmount;
        public SubTargetContainer[] subTargetContainers;
        public Vector3 targetImagePosition;
        public Action targetImagePositionAction;

        public int amount => GetCount();
        public virtual int GetCount() => subTargetContainers.Sum(c => c.totalCount - c.count);
        public bool IsTotalTargetReached() => GetCount() >= destAmount;

        internal void collect(string item, int count)
        {
            foreach (SubTargetContainer c in subTargetContainers.Where(c => c.extraObject.name == item))
                c.count = Math.Max(0, c.count - count);
        }
    }

    public class TargetContainer
    {
        public string name;
        public Sprite targetSprite;
    }

    public class SubTargetContainer
    {
        public int count;
        public int totalCount;
        public Object extraObject;
        public GameObject targetPrefab;
    }
}

namespace SweetSugar.Scripts.TargetScripts
{
    public class CollectItems : Target { }
    public class Ingredients : Target { }
    public class SugarSquare : Target { }
    public class SolidBlock : Target { }

    public class Score : Target
    {
        public override int GetCount() => Core.LevelManager.Score;
    }
}

namespace SweetSugar.Scripts.Blocks
{
    public class LayeredBlock : MonoBehaviour
    {
        public GameObject[] layers;
    }
}

namespace SweetSugar.Scripts.Level
{
    public class LevelData
    {
        public static LevelData THIS;
        static readonly Dictionary<string, GameObject> itemPrefabs = new Dictionary<string, GameObject>();

        public int limit;
        public int[] starScores;
        public TargetContainer target, targetExtra;
        public Target targetObject, targetObjectExtra;
        public List<SubTargetContainer> subTargetsContainers, subTargetsContainersExtra;

        public Sprite[] GetTargetSprites() => subTargetsContainers.Select(c => c.extraObject as Sprite).Where(s => s != null).ToArray();

        [Serializable]
        class LevelFile
        {
            public int limit;
            public int[] starScores = new int[0];
            public GoalFile target, targetExtra;
        }

        [Serializable]
        class GoalFile
        {
            public string name;
            public List<ItemFile> items = new List<ItemFile>();
        }

        [Serializable]
        class ItemFile
        {
            public string item;
            public int count;
        }

        internal static LevelData load(int level)
        {
            var file = JsonUtility.FromJson<LevelFile>(File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "Levels", $"Level_{level}.json")));
            var data = new LevelData { limit = file.limit, starScores = file.starScores, subTargetsContainers = new List<SubTargetContainer>(), subTargetsContainersExtra = new List<SubTargetContainer>() };
            data.targetObject = goal(file.target, data.subTargetsContainers, out data.target);
            data.targetObjectExtra = goal(file.targetExtra, data.subTargetsContainersExtra, out data.targetExtra);
            return data;
        }

        static Target goal(GoalFile file, List<SubTargetContainer> containers, out TargetContainer container)
        {
            container = file == null ? null : new TargetContainer { name = file.name };
            if (file == null) return null;
            containers.AddRange(file.items.Select(i => new SubTargetContainer { count = i.count, totalCount = i.count, targetPrefab = itemPrefab(i.item), extraObject = itemPrefab(i.item).GetComponent<SpriteRenderer>().sprite }));
            var target = (Target)Activator.CreateInstance(Type.GetType("SweetSugar.Scripts.TargetScripts." + file.name));
            target.subTargetContainers = containers.ToArray();
            target.destAmount = containers.Sum(c => c.totalCount);
            return target;
        }

        /// <summary>
        /// An item's prefab, kept out of the scene; its art is a blank placeholder sprite named after the item.
        /// </summary>
        static GameObject itemPrefab(string item)
        {
            if (itemPrefabs.TryGetValue(item, out GameObject prefab) && prefab) return prefab;
            prefab = new GameObject(item);
            prefab.SetActive(false);
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100);
            sprite.name = item;
            prefab.AddComponent<SpriteRenderer>().sprite = sprite;
            return itemPrefabs[item] = prefab;
        }
    }
}

namespace SweetSugar.Scripts.GUI.Boost
{
    public enum BoostType { ExtraMoves, Bomb, Hand, FreeMove }

    [Serializable]
    public class BoostProduct
    {
        public string name;
        public string description;
        public int GemPrices;
        public Sprite icon;
        public BoostType boostType;
    }

    /// <summary>
    /// A booster's count on screen, read from the saved boosters, which are kept under the booster's name.
    /// </summary>
    public class BoostIcon : MonoBehaviour
    {
        public BoostType type;
        public Text countText;
        public bool isUIBooster;

        void OnEnable() => refreshCount();

        public void refreshCount(bool showZero = false)
        {
            int count = PlayerPrefs.GetInt(type.ToString());
            countText.text = count.ToString();
            countText.gameObject.SetActive(count > 0 || showZero || isUIBooster);
        }
    }
}
