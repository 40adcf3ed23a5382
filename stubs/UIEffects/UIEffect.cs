// Stand-in for UIEffects (Coffee.UIEffects): the effect's settings; nothing is drawn.
using UnityEngine;

namespace Coffee.UIEffects
{
    public enum EffectMode { None, Grayscale, Sepia, Nega, Pixel }
    public enum BlurMode { None, FastBlur, MediumBlur, DetailBlur }

    public class UIEffect : Behaviour
    {
        public float blurFactor;
        public EffectMode effectMode;
        public BlurMode blurMode;
        public bool advancedBlur;
    }
}
