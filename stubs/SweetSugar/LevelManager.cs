// Stand-in for the Sweet Sugar match-3 kit (SweetSugar.Scripts.Core): the round's state and its flow. The board and
// the player's moves are not rebuilt: collectItem, a stand-in-only call, collects items as a move would.
using System;
using System.Collections;
using System.Linq;
using SweetSugar.Scripts.Core.Tutorial;
using SweetSugar.Scripts.GUI.Boost;
using SweetSugar.Scripts.Level;
using UnityEngine;
using DG.Tweening;

namespace SweetSugar.Scripts.Core
{
    public enum GameState { Lobby, PrePlay, Playing, GameOver, PreWinAnimations, Win }

    public static class CrosssceneData
    {
        public static bool openNextLevel;
    }

    public class LevelManager : MonoBehaviour
    {
        public static LevelManager THIS;
        public static event Action OnLevelLoaded;
        public static int Score;

        public GameObject Level;
        public Animator animator;
        public GameObject menuComplete;
        public BoostIcon[] boostIcons;
        public TutorialManager tutorialManager = new TutorialManager();

        public bool levelLoaded;
        public int currentLevel;
        public LevelData levelData;
        public LevelNovelData novelData;
        public int stars;
        public int winRate;
        GameState status = GameState.Lobby;

        /// <summary>
        /// Turning to PreWinAnimations starts the win sequence.
        /// </summary>
        public GameState gameStatus
        {
            get { return status; }
            set
            {
                bool win = value == GameState.PreWinAnimations && status != value;
                status = value;
                if (win) StartCoroutine(winSequence());
            }
        }

        public static GameState GetGameStatus() => THIS.status;

        void Awake()
        {
            THIS = this;
        }

        public bool hasExtraTarget() => levelData.targetObjectExtra != null;
        public bool isPrePlayGameStatus() => status == GameState.PrePlay;
        public bool isInGameStatus() => status >= GameState.PrePlay && status != GameState.GameOver;

        /// <summary>
        /// Reads the level's file, shows the level, and marks it loaded once its intro has played.
        /// </summary>
        public void StartLevel(LevelNovelData data)
        {
            novelData = data;
            currentLevel = data.level;
            levelData = LevelData.THIS = LevelData.load(data.level);
            levelLoaded = false;
            stars = winRate = Score = 0;
            status = GameState.PrePlay;
            fadeLevel(false);
            Level.SetActive(true);
            StartCoroutine(loadSequence());
        }

        IEnumerator loadSequence()
        {
            yield return new WaitForSeconds(0.5f);
            levelLoaded = true;
            status = GameState.Playing;
            OnLevelLoaded?.Invoke();
        }

        /// <summary>
        /// Stand-in only: the player's move that collects items of a kind; a move counts against the limit.
        /// </summary>
        public void collectItem(string item, int count)
        {
            if (status != GameState.Playing) return;
            levelData.targetObject?.collect(item, count);
            levelData.targetObjectExtra?.collect(item, count);
            Score += count * 10;
            stars = levelData.starScores.Count(s => Score >= s);
            if (levelData.limit > 0 && --levelData.limit == 0) CheckWinLose();
        }

        /// <summary>
        /// With no moves left, a reached goal wins and none loses.
        /// </summary>
        public void CheckWinLose()
        {
            if (levelData.limit > 0 || status != GameState.Playing) return;
            if (levelData.targetObject != null && levelData.targetObject.IsTotalTargetReached())
            {
                winRate = hasExtraTarget() && levelData.targetObjectExtra.IsTotalTargetReached() ? 1 : 0;
                gameStatus = GameState.PreWinAnimations;
                return;
            }
            status = GameState.GameOver;
            animateFromWorkingRoundToFinish();
        }

        /// <summary>
        /// A goal's panel was clicked: 0 the main goal, 1 the extra one.
        /// </summary>
        public void handleWinFromTarget(int targetIndex, string scene)
        {
            winRate = targetIndex;
            gameStatus = GameState.PreWinAnimations;
        }

        IEnumerator winSequence()
        {
            animateFromWorkingRoundToFinish();
            yield return new WaitForSeconds(1.5f);
            status = GameState.Win;
            menuComplete.SetActive(true);
            // The dialog's opening animation ends in an event that calls OnFinished.
            yield return new WaitForSeconds(0.5f);
            menuComplete.SendMessage("OnFinished");
        }

        /// <summary>
        /// The board gives way to the round's end; the animation's event calls animateRoundComplete on its object.
        /// </summary>
        public void animateFromWorkingRoundToFinish()
        {
            animator.Play("Match3WorkingToFinish");
            animator.gameObject.SendMessage("animateRoundComplete");
        }

        public void fadeLevel(bool fadeOut) => Level.GetComponent<CanvasGroup>().DOFade(fadeOut ? 0 : 1, 0.3f);

        /// <summary>
        /// There is no board to shuffle in the stand-in.
        /// </summary>
        public void NoMatches() { }

        public void finishLevel()
        {
            levelLoaded = false;
            menuComplete.SetActive(false);
            Level.SetActive(false);
        }

        public void deactivateLevel()
        {
            finishLevel();
            status = GameState.Lobby;
        }

        public void refreshBoostsCount()
        {
            foreach (BoostIcon icon in boostIcons) icon.refreshCount();
        }
    }

    /// <summary>
    /// Plays nothing: it keeps the clips played and the volume.
    /// </summary>
    public class SoundBase : MonoBehaviour
    {
        public static SoundBase Instance;
        public float volume = 1;
        public AudioClip click;
        public AudioClip[] star;
        public System.Collections.Generic.List<AudioClip> played;

        void Awake() => Instance = this;
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    /// <summary>
    /// Plays nothing: it keeps the track playing, its own volume and the music volume.
    /// </summary>
    public class MusicBase : MonoBehaviour
    {
        public static MusicBase Instance;
        public float volume = 1;
        public AudioClip menuTrack;
        public AudioClip playing;
        public float trackVolume;

        void Awake() => Instance = this;
        public void playMenuTrack() => playMusic(menuTrack, 1);

        public void playMusic(AudioClip clip, float clipVolume)
        {
            playing = clip;
            trackVolume = clipVolume;
        }
    }
}

namespace SweetSugar.Scripts.Core.Tutorial
{
    /// <summary>
    /// The kit's tutorials are not rebuilt; none is ever shown.
    /// </summary>
    public class TutorialManager
    {
        public bool tutorialShown;
        public void DisableTutorial() => tutorialShown = false;
    }
}

namespace SweetSugar.Scripts.Localization
{
    /// <summary>
    /// The kit's texts come from the game's translations, the key standing for a missing one.
    /// </summary>
    public static class LocalizationManager
    {
        public static string GetText(string key) => Lean.Localization.LeanLocalization.GetTranslationText(key, key);
    }
}

namespace SweetSugar.Scripts.Helpers { }
