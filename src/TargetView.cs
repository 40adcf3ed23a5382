/*
 * Shows one level target on the HUD and tracks its progress. setTarget binds a Target and its
 * sub-target containers, resets progress, fonts and animator layers, and picks the icon. Update
 * then polls the target each frame; when the count changes, it rewrites the "n/total" text and
 * tweens the fill bar. Once the goal is met, playComplete starts a one-time coroutine that blinks,
 * triggers the active state, swaps to the active font, and then keeps blinking until the view is
 * rebound. Animator layer 0 holds the state, layer 1 the blink, and layer 2 the mouse feedback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SweetSugar.Scripts;
using SweetSugar.Scripts.Blocks;
using SweetSugar.Scripts.Core.Tutorial;
using SweetSugar.Scripts.TargetScripts;
using SweetSugar.Scripts.TargetScripts.TargetSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Utils;
using Object = UnityEngine.Object;

public class TargetView : MonoBehaviour
{
    public Animator animator;

    public Button button;
    public Image targetImage;
    public TextMeshProUGUI descriptionText;

    public TMP_FontAsset inactiveFontTMP;
    public TMP_FontAsset activeFontTMP;

    public Material inactiveFontMaterial;
    public Material activeFontMaterial;

    /// <summary>
    /// Reset to -1, so the first poll with any non-negative count differs from it and refreshes the
    /// display.
    /// </summary>
    private float oldTargetCount = -1;
    public GameObject debugTartgetPrefab;
    /// <summary>
    /// Debug icons for the extra collect sub-targets. Each icon's name is its index into
    /// subTargetsContainers, and Update parses that name back.
    /// </summary>
    List<GameObject> multipleTargetsList = new List<GameObject>();
    /// <summary>
    /// Index of the first sub-target with a positive count. For collect targets, its remaining
    /// count drives the main progress.
    /// </summary>
    private int mainSubTargetIndex;

    public RectTransform progress;

    public TextMeshProUGUI progressText;

    public TextMeshProUGUI progressTextGlow;

    public Image progressImage;
    public Target targetObject;

    /// <summary>
    /// Optional icon overrides, matched by id against a sub-target's extraObject name.
    /// </summary>
    [SerializeField] private List<TargetResource> targetResources;
    
    private List<SubTargetContainer> subTargetsContainers;
    public bool debugShowMultipleTargets;
    
    public bool isComplete;
    /// <summary>
    /// While true, Update does nothing. It starts true, so no polling happens before setTarget.
    /// </summary>
    private bool isEmptyTarget = true;

    /// <summary>
    /// Handle to the endless blink coroutine, so rebinding can stop it.
    /// </summary>
    private Coroutine completeCoroutine;
    // Start is called before the first frame update
    void Start()
    {
    }

    public void setTarget(TargetContainer targetContainer, Target targetObject, string novelDescription, List<SubTargetContainer> subTargetsContainers)
    {
        // Stops the blink loop of a previous binding before the state is reset.
        if (completeCoroutine != null)
        {
            StopCoroutine(completeCoroutine);
            completeCoroutine = null;
        }

        descriptionText.text = novelDescription;

        this.targetObject = targetObject;
        this.subTargetsContainers = subTargetsContainers;

        progressImage.fillAmount = 0;
        oldTargetCount = -1;

        descriptionText.font = inactiveFontTMP;
        descriptionText.fontSharedMaterial = inactiveFontMaterial;
        
        // Jumps each layer to the end (normalized time 1) of its idle state, so no transition
        // plays on rebind.
        animator.Play("TargetInactive", 0, 1f);
        animator.Play("TargetEffectBlink", 1, 1f);
        animator.Play("TargetMouseUp", 2, 1f);
        isComplete = false;


        // Empty targets count as complete at once. Hover and click feedback then apply to them,
        // and TargetsUI bumps them as reached; the give-up view, bound with null, always takes
        // this path.
        if (checkIsEmptyTarget(this.targetObject))
        {
            setProgressText("");
            isEmptyTarget = true;
            isComplete = true;
            animator.Play("TargetActive", 0, 1f);
            animator.StopPlayback();

            return;
        }
        
        isEmptyTarget = false;

        targetImage.gameObject.SetActive(true);

        // Gives the target the icon's world position, plus a callback that lets it refresh that
        // position later.
        targetObject.targetImagePosition = targetImage.transform.position;
        targetObject.targetImagePositionAction = targetImagePositionSetter;

        // The first sub-target with a positive count becomes the main icon. When
        // debugShowMultipleTargets is set, the others get icons spaced 120 units to the right.
        // Example: counts {0, 5, 3} with an empty list make index 1 the main icon and index 2 a
        // debug icon at x = 120.
        if (targetObject is CollectItems)
        {
            var targetSprites = GetTargetSprites();
            bool targetImageSpriteSet = false;
            for (var i = 0; i < subTargetsContainers.Count; i++)
            {
                var subTargetContainer = subTargetsContainers[i];
                if (subTargetContainer.count > 0)
                {
                    if (!targetImageSpriteSet)
                    {
                        if (targetResources != null)
                        {
                            // An extraObject name that matches no resource id falls back to the
                            // sub-target's own sprite.
                            targetImage.sprite = targetResources.Find(x => x.id == subTargetContainer.extraObject.name)?.icon ?? targetSprites[i];
                        }
                        else
                        {
                            targetImage.sprite = targetSprites[i];
                        }

                        targetImageSpriteSet = true;
                        mainSubTargetIndex = i;
                    }
                    else
                    {
                        if (debugShowMultipleTargets)
                        {
                            var debugTartget = Instantiate(debugTartgetPrefab, targetImage.transform.parent);
                            debugTartget.name = i.ToString();
                            debugTartget.GetComponent<Image>().rectTransform.anchoredPosition =
                                new Vector2(120 + multipleTargetsList.Count * 120, 0);
                            debugTartget.GetComponent<Image>().sprite = targetSprites[i];
                            debugTartget.GetComponentInChildren<Text>().text = subTargetContainer.count.ToString();
                            multipleTargetsList.Add(debugTartget.gameObject); //push so that target count display on view
                        }
                    }
                }
            }
        }
        else if (targetObject is Ingredients)
        {
            // Ingredient and sugar-square targets show the first sprite that GetTargetSprites
            // returns.
            targetImage.sprite = GetTargetSprites()?[0];
        }
        else if (targetObject is SugarSquare)
        {
            targetImage.sprite = GetTargetSprites()?[0];
        }
        else if (targetObject is SolidBlock)
        {
            // Solid blocks use the container's sprite at a reduced 0.7 scale.
            targetImage.sprite = targetContainer.targetSprite;
            targetImage.transform.SetScaleComplex(0.7f);
        }
        else
        {
            targetImage.sprite = targetContainer.targetSprite;
        }

    }

    /// <summary>
    /// Gathers sprites from three sources, in this order: each prefab's own SpriteRenderer, the
    /// SpriteRenderer of every layer of LayeredBlock prefabs, and extraObjects that are Sprites.
    /// Union drops duplicates, so containers sharing a sprite yield one entry. It needs the list
    /// set by setTarget.
    /// </summary>
    public Sprite[] GetTargetSprites()
    {
        return subTargetsContainers.Where(i => i.targetPrefab.GetComponent<SpriteRenderer>() != null)
        .Select(i => i.targetPrefab.GetComponent<SpriteRenderer>().sprite) //вариант с написменем объектов( например SolidBlock.png)
            .ToArray()
        .Union(subTargetsContainers.Where(i => i.targetPrefab.GetComponent<LayeredBlock>() != null)
        .SelectMany(i => i.targetPrefab.GetComponent<LayeredBlock>().layers).Select(x => x.GetComponent<SpriteRenderer>().sprite)
        .ToArray())
        .Union(subTargetsContainers.Where(i =>
            i.extraObject && i.extraObject.GetType() == typeof(Sprite)) //вариант с названием цвета(например "blue.png")
            .Select(i => (Sprite)i.extraObject).ToArray()).ToArray();
    }
    /// <summary>
    /// Destroys the debug icons from an earlier run whenever the view is enabled.
    /// </summary>
    void OnEnable()
    {
        while (multipleTargetsList.Count > 0)
        {
            Destroy(multipleTargetsList[0]);
            multipleTargetsList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Null targets are empty. Collect and score targets are also empty when destAmount is 0, which
    /// keeps Update from computing a fill ratio over zero for them.
    /// </summary>
    public bool checkIsEmptyTarget(Target targetObject)
    {
        if (targetObject == null)
        {
            return true;
        }

        if (targetObject is CollectItems || targetObject is Score)
        {
            if (targetObject.destAmount == 0)
            {
                return true;
            }
        }

        return false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isEmptyTarget)
        {
            return;
        }
        if (targetObject is CollectItems)
        {
            // Collected = destAmount minus what remains in the main sub-target. Example:
            // destAmount 10 with 4 left gives 6, shown as "6/10" with a fill tweened to 0.6 over
            // 0.4 s.
            var collectedCount = targetObject.destAmount - targetObject.subTargetContainers[mainSubTargetIndex].count;
            if (oldTargetCount != collectedCount)
            {
                oldTargetCount = collectedCount;

                setProgressText(collectedCount + "/" + targetObject.destAmount);

                progressImage.DOFillAmount((float)collectedCount / targetObject.destAmount, 0.4f);
                // Each debug icon shows remaining/total for its own sub-target, found by parsing
                // the icon's name.
                for (var i = 0; i < multipleTargetsList.Count; i++)
                {
                    var targetContainer =
                        subTargetsContainers[int.Parse(multipleTargetsList[i].gameObject.name)];
                    multipleTargetsList[i].GetComponentInChildren<Text>().text =
                        targetContainer.count + "/" + targetContainer.totalCount;
                }

                if (collectedCount >= targetObject.destAmount)
                {
                    playComplete();
                }
            }
        } else 
        if (targetObject is Ingredients)
        {
        }
        else
        if (targetObject is SolidBlock)
        {
            // Solid blocks read amount, not GetCount(). Completion is checked every frame, not
            // only on change; that is harmless because playComplete returns once isComplete is
            // set.
            var count = targetObject.amount;
            if (oldTargetCount != count)
            {
                oldTargetCount = count;
                setProgressText(count + "/" + targetObject.destAmount);

                progressImage.DOFillAmount((float)count / targetObject.destAmount, 0.4f);
            }

            if (count >= targetObject.destAmount)
            {
                playComplete();
            }
        }
        else
        {
            // Example: a count of 3 out of 12 shows "3/12" and fills to 0.25.
            var count = targetObject.GetCount();
            if (oldTargetCount != count)
            {
                oldTargetCount = count;
                setProgressText(count + "/" + targetObject.destAmount);

                progressImage.DOFillAmount((float)count / targetObject.destAmount, 0.4f);
                if (count >= targetObject.destAmount)
                {
                    playComplete();
                }
            }
        }
    }

    /// <summary>
    /// Writes the same text to the main and glow labels so they stay in sync.
    /// </summary>
    void setProgressText(string text)
    {
        progressText.text = text;
        progressTextGlow.text = text;
    }
    private void playComplete()
    {
        // The isComplete guard starts the coroutine at most once per binding; setTarget clears it.
        if (isComplete)
            return;

        isComplete = true;

        completeCoroutine = StartCoroutine(playCompleteCoroutine());
    }
    
    /// <summary>
    /// Timeline: blink at 0 s, Active trigger at 0.3 s, active font at 0.45 s, blink at 1.35 s,
    /// then a blink every 6.3 s. Only StopCoroutine in setTarget or deactivating the object ends
    /// it.
    /// </summary>
    IEnumerator playCompleteCoroutine()
    {
        animator.Play("TargetEffectBlink", 1, 0);

        yield return new WaitForSeconds(0.3f);

        animator.SetTrigger("Active");

        yield return new WaitForSeconds(0.15f);

        descriptionText.font = activeFontTMP;
        descriptionText.fontSharedMaterial = activeFontMaterial;

        yield return new WaitForSeconds(0.9f);
        
        animator.Play("TargetEffectBlink", 1, 0);
        
        while (true)
        {
            yield return new WaitForSeconds(6.3f);
            animator.Play("TargetEffectBlink", 1, 0);
        }
    }

    public void playLoose()
    {
        // Unlike playComplete, there is no guard and the coroutine is not tracked, so each call
        // starts a new one.
        StartCoroutine(playLooseCoroutine());
    }
    IEnumerator playLooseCoroutine()
    {
        animator.SetTrigger("TargetActiveLoose");

        yield return new WaitForSeconds(0.15f);

        descriptionText.font = activeFontTMP;
        descriptionText.fontSharedMaterial = activeFontMaterial;
    }

    public void onHover()
    {
        // Mouse feedback on layer 2 plays only for completed targets.
        if (isComplete)
        {
            animator.Play("TargetMouseOver", 2, 0);
        }
    }

    public void onMouseUp()
    {
        if (isComplete)
        {
            animator.Play("TargetMouseUp", 2, 0);
        }
    }

    /// <summary>
    /// Handed to the target in setTarget. It copies the icon's current world position onto the
    /// target.
    /// </summary>
    void targetImagePositionSetter()
    {
        targetObject.targetImagePosition = targetImage.transform.position;
    }
}

/// <summary>
/// Inspector pair mapping an id, compared with extraObject names, to an override icon.
/// </summary>
[Serializable]
internal sealed class TargetResource
{
    public string id;
    public Sprite icon;
}
