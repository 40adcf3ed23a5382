// Stand-in for TextMesh Pro (TMPro): the text component and its font asset; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : Object { }

    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public TMP_FontAsset font;
        public Material fontSharedMaterial;
        public float alpha = 1;
    }
}
