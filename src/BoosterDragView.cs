/*
 * Shows a booster icon that follows the mouse each frame. setBooster picks the icon and animation
 * from the booster's product data, and Update then moves the object onto the cursor's world
 * position.
 */
using SweetSugar.Scripts.GUI.Boost;
using SweetSugar.Scripts.Helpers;
using Coffee.UIEffects;
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
/// временная вьюшка для драга
/// </summary>
public class BoosterDragView : MonoBehaviour
{

    public Image icon;
    public BoostType type;
    public Animator animator;
    
    bool isLocked = false;
    private void Start()
    {
    }

    public void setBooster(BoostType _type)
    {
        // If no product exists for the type, the method returns early and leaves the type, icon
        // and animation unchanged.
        BoostProduct boostProduct = GameResourses.instance.getBoosterProduct(_type);

        if (boostProduct == null)
            return;

        this.type = _type;
        // Assign new Sprite
        this.icon.sprite = boostProduct.icon;

        // Sizes the icon to the texture's pixel width and height, so the texture is shown at its
        // native size.
        this.icon.rectTransform.SetSize(this.icon.sprite.texture.width, this.icon.sprite.texture.height);

        // FreeMove has its own animation state; every other booster type shares the common one.
        if (this.type == BoostType.FreeMove)
            animator.Play("BoosterDragViewMove");
        else
            animator.Play("BoosterDragViewCommon");
    }

    void OnEnable()
    {
    }

    Vector2 dragPositionDiv;
    // Update is called once per frame
    void Update()
    {
        // Converting to Vector2 drops z, so the view moves only in the plane and keeps its depth.
        Vector2 cursorOffset = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;

        transform.Translate(cursorOffset);

    }

}
