using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Shortcuts for UI objects, whose transforms are RectTransforms.
    /// </summary>
    public static class UIExtensions
    {
        /// <summary>
        /// The children are gone at once, so a rebuild right after does not find them.
        /// </summary>
        public static void DestroyChildren(this Transform transform)
        {
            foreach (Transform child in transform)
            {
                Object.Destroy(child.gameObject);
            }
        }

        public static float GetSizeWidth(this Transform transform)
        {
            // A plain Transform makes the cast throw InvalidCastException.
            return ((RectTransform)transform).sizeDelta.x;
        }

        public static void SetSizeWidth(this Transform transform, float width)
        {
            // Height is kept.
            SetSize((RectTransform)transform, width, ((RectTransform)transform).sizeDelta.y);
        }

        public static void SetSize(this RectTransform transform, float width, float height)
        {
            transform.sizeDelta = new Vector2(width, height);
        }

        public static void SetAnchoredPosition(this RectTransform transform, float x, float y)
        {
            transform.anchoredPosition = new Vector2(x, y);
        }

        public static void SetAnchoredPositionY(this Transform transform, float y)
        {
            // x is kept.
            SetAnchoredPosition((RectTransform)transform, ((RectTransform)transform).anchoredPosition.x, y);
        }

        public static float GetAnchoredPositionY(this Component component)
        {
            // Reads the component's own transform, which has to be a RectTransform.
            return ((RectTransform)component.transform).anchoredPosition.y;
        }

        public static void SetScaleComplex(this Transform transform, float scale)
        {
            // The scale is uniform on all three axes, z included.
            transform.localScale = new Vector3(scale, scale, scale);
        }
    }
}
