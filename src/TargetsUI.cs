/*
 * Drives the three target views of a match-3 level: the main target, an optional extra target, and
 * the give-up view. When enabled, it listens for level loading and starts a coroutine that waits
 * for the loaded level and its target sprites. The coroutine then binds each view with localized
 * descriptions from the level's novel data. Clicking a reached main or extra target reports a win
 * with that target's scene. Clicking the give-up view may ask for confirmation, then finishes the
 * level as lost. animateRoundComplete bumps whichever views are complete.
 */
using System.Collections;
using System.Collections.Generic;
using Lean.Localization;
using SweetSugar.Scripts;
using SweetSugar.Scripts.Core;
using SweetSugar.Scripts.Core.Tutorial;
using SweetSugar.Scripts.Level;
using SweetSugar.Scripts.TargetScripts;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Naninovel;
using SweetSugar.Scripts.TargetScripts.TargetSystem;

public class TargetsUI : MonoBehaviour
{
    public TargetView target;
    public TargetView targetExtra;
    public TargetView targetLoose;

    private bool levelLoaded;

    // Start is called before the first frame update
    void Start()
    {
        

    }

    void OnEnable()
    {
        levelLoaded = false;
        ClearTargets();
        StartCoroutine(WaitForTarget());
        LevelManager.OnLevelLoaded += OnLevelLoaded;
        // If the game is already past PrePlay, the flag is set directly instead of waiting for the
        // event.
        if (LevelManager.GetGameStatus() > GameState.PrePlay)
            OnLevelLoaded();
    }
    void OnDisable()
    {
        LevelManager.OnLevelLoaded -= OnLevelLoaded;
    }
    void OnLevelLoaded()
    {
        levelLoaded = true;
    }


    IEnumerator WaitForTarget()
    {
        // This waits on LevelManager.THIS.levelLoaded, not on this class's own levelLoaded flag.
        yield return new WaitUntil(() => LevelManager.THIS.levelLoaded);
        yield return new WaitUntil(() => LevelData.THIS.GetTargetSprites().Length != 0);

        ClearTargets();
        SetTargets();
    }

    void SetTargets()
    {
        var levelData = LevelManager.THIS.levelData;
        LevelNovelData novelData = LevelManager.THIS.novelData;

        // Extra collect sub-targets always get debug icons on the main and extra views.
        target.debugShowMultipleTargets = true;
        targetExtra.debugShowMultipleTargets = true;

        // Each description doubles as its own fallback, so a key with no translation is shown as
        // written.
        target.setTarget(levelData.target, levelData.targetObject, LeanLocalization.GetTranslationText(novelData.winDescription, novelData.winDescription), levelData.subTargetsContainers);

        if (LevelManager.THIS.hasExtraTarget())
        {
            targetExtra.gameObject.SetActive(true);
            targetExtra.setTarget(levelData.targetExtra, levelData.targetObjectExtra, LeanLocalization.GetTranslationText(novelData.winExtraDescription, novelData.winExtraDescription), levelData.subTargetsContainersExtra);
        } else
        {
            targetExtra.gameObject.SetActive(false);
        }

        // The give-up view gets no target, so setTarget marks it complete and shows only its
        // description.
        targetLoose.setTarget(null, null, LeanLocalization.GetTranslationText(novelData.looseDescription, novelData.looseDescription), null);
    }

    public void handleTargetClick()
    {
        // A win needs a bound main target that is fully reached, in a game past PrePlay. Index 0
        // and winScene identify the main target to the win handler.
        if (target.targetObject == null)
            return;

        if (!target.targetObject.IsTotalTargetReached())
            return;

        if (LevelManager.THIS.isPrePlayGameStatus())
            return;

        LevelManager.THIS.handleWinFromTarget(0, LevelManager.THIS.novelData.winScene);
    }

    public void handleTargetExtraClick()
    {
        // Same checks as the main target, using index 1 and winExtraScene.
        if (targetExtra.targetObject == null)
            return;

        if (LevelManager.THIS.isPrePlayGameStatus())
            return;

        if (!targetExtra.targetObject.IsTotalTargetReached())
            return;

        LevelManager.THIS.handleWinFromTarget(1, LevelManager.THIS.novelData.winExtraScene);
    }

    public void handleTargetLooseClick()
    {
        if (LevelManager.THIS.isPrePlayGameStatus())
            return;

        var levelData = LevelManager.THIS.levelData;

        // Confirmation is asked when the level has a positive limit or when either target is
        // already reached; otherwise the player quits at once. Only a Yes answer quits.
        bool showAlert = false;

        if (LevelManager.THIS.levelData.limit > 0)
        {
            showAlert = true;
        }
        else if (levelData.targetObject != null && levelData.targetObject.IsTotalTargetReached())
        {
            showAlert = true;
        }
        else if (LevelManager.THIS.hasExtraTarget() && levelData.targetObjectExtra.IsTotalTargetReached())
        {
            showAlert = true;
        }


        if (showAlert)
        {
            AlertDialog.showAlert("", LeanLocalization.GetTranslationText("loose_target_alert_text", "Are you sure you want to quit?"), LeanLocalization.GetTranslationText("common_yes", "Yes"), LeanLocalization.GetTranslationText("common_no", "No"))
                .setCallback(value =>
                {
                    if (value)
                    {
                        handleLoose();
                    }
                });
        }
        else
        {
            handleLoose();
        }
    }

    private void handleLoose()
    {
        // With a positive limit, the round animates to its finish. Otherwise the transition
        // animations return to the novel and the level fades out. In both cases the tutorial is
        // disabled and the level ends as lost, with looseScene and the current winRate.
        if (LevelManager.THIS.levelData.limit > 0)
        {
            LevelManager.THIS.animateFromWorkingRoundToFinish();
        }
        else
        {
            GameController.instance.animator.Play("FromMatch3ToNaninovel", 0);
            LevelManager.THIS.fadeLevel(true);
            LevelManager.THIS.animator.Play("Match3FinishComplete", 0);
        }

        LevelManager.THIS.tutorialManager.DisableTutorial();

        GameController.instance.finishLevel(false, LevelManager.THIS.novelData.looseScene, LevelManager.THIS.winRate);
    }

    void ClearTargets()
    {

    }

    public void animateRoundComplete()
    {
        StartCoroutine(animateRoundCompleteCoroutine());
    }
    IEnumerator animateRoundCompleteCoroutine()
    {
        // After 1.1 s, each complete view bumps in turn, 0.5 s apart. If neither the main nor the
        // extra target is complete, the give-up view bumps instead.
        yield return new WaitForSeconds(1.1f);

        bool targetReached = false;

        if (target.isComplete)
        {
            target.animator.Play("TargetBump", 2, 0);
            yield return new WaitForSeconds(0.5f);
            targetReached = true;
        }

        if (targetExtra.isComplete)
        {
            targetExtra.animator.Play("TargetBump", 2, 0);
            yield return new WaitForSeconds(0.5f);
            targetReached = true;
        }

        if (!targetReached)
        {
            targetLoose.animator.Play("TargetBump", 2, 0);
        }
    }

    // Update is called once per frame
    void Update() {
        
    }
}
