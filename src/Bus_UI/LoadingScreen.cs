/*
 * Screen shown between levels. Start reads the next scene index from GameManager and calls
 * LoadScene. If the next scene equals the current one, the level is replayed in place with pause
 * and restart events. Otherwise the scene loads asynchronously with activation held back. Update
 * first waits timeBeforeAd, then animates "Loading" dots until the load is ready, and then swaps
 * in the tap prompt and enables the button. GoToScene finishes the job by showing an ad and either
 * unpausing the replayed level or letting the loaded scene activate.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using WelbeVel.Events;
using System.Text;

namespace Bus_UI
{
    public class LoadingScreen : MonoBehaviour
    {
        [SerializeField]
        private Text loadingText;
        [SerializeField]
        private Text tabAnywhereText;
        [SerializeField]
        private GameObject container;
        [SerializeField]
        private Button theLoadingScreenButton;
        /// <summary>
        /// Delay before anything changes on screen. Both this and the dot interval are counted down
        /// and restored from the saved base values.
        /// </summary>
        [SerializeField]
        private float timeBeforeAd = 0.25f;
        [SerializeField]
        private float timeTillLoadingTextUpdates = 0.5f;

        private int sceneNumber = 0;
        private AsyncOperation theLevelLoading;

        public AsyncOperation TheLevelLoading
        {
            get
            {
                return theLevelLoading;
            }
        }

        private float baseTimeBeforeAd;
        private float baseTimeTillLoadingTextUpdates;
        private int amountOfDots = 1;
        private int maxAmountOfDots = 3;
        private int minAmountOfDots = 1;
        private string baseText = "Loading";

        /// <summary>
        /// Chosen by LoadScene and read by both Update and GoToScene to pick the replay path or the
        /// load path.
        /// </summary>
        private bool sameScene = false;
        /// <summary>
        /// Keeps the button from being re-enabled on every frame after the load is ready.
        /// </summary>
        private bool loaded = false;

        private void Start()
        {
            theLoadingScreenButton.enabled = false;
            baseTimeBeforeAd = timeBeforeAd;
            baseTimeTillLoadingTextUpdates = timeTillLoadingTextUpdates;
            LoadScene(Singleton<GameManager>.Instance.NextSceneIndex);
        }

        private IEnumerator loadLevelAsync(int id)
        {
            // With allowSceneActivation false, Unity holds progress at 0.9 and does not switch
            // scenes until GoToScene sets it true.
            theLevelLoading = Application.LoadLevelAsync(id);
            theLevelLoading.allowSceneActivation = false;
            yield return theLevelLoading;
        }

        public void LoadScene(int scene)
        {
            sceneNumber = scene;
            AllowButtonClick(false);
            // Replaying the same scene skips loading. The level is paused and told to restart, and
            // the button becomes clickable as soon as the delay ends.
            if (Singleton<GameManager>.Instance.NextScene == Singleton<GameManager>.Instance.CurrentScene)
            {
                EventSystem.Instance.Raise(new PauseEvent(SetToActivity.Active));
                EventSystem.Instance.Raise(new RestartEvent());
                sameScene = true;
            }
            else
            {
                sameScene = false;
                StartCoroutine(loadLevelAsync(sceneNumber));
            }
            Singleton<GameManager>.Instance.SwitchToNext();
        }

        private void Update()
        {
            if (timeBeforeAd > 0)
            {
                timeBeforeAd -= Time.deltaTime;
                if (timeBeforeAd <= 0)
                {
                    if (sameScene)
                    {
                        AllowButtonClick(true);
                    }
                    else
                    {
                        // Shortens the first dot interval by the delay. With the defaults, 0.5 -
                        // 0.25 leaves 0.25 s before the first "Loading." appears.
                        timeTillLoadingTextUpdates -= baseTimeBeforeAd;
                    }
                }
            }
            else
            {
                if (!sameScene)
                {
                    // 0.9 is the highest progress a held-back load reaches, so this is the point
                    // where the scene is ready to activate.
                    if (theLevelLoading.progress >= 0.9f)
                    {
                        if (!loaded)
                        {
                            loaded = true;
                            AllowButtonClick(true);
                        }
                    }
                    else if (timeTillLoadingTextUpdates > 0)
                    {
                        timeTillLoadingTextUpdates -= Time.deltaTime;
                        if (timeTillLoadingTextUpdates <= 0)
                        {
                            timeTillLoadingTextUpdates = baseTimeTillLoadingTextUpdates;
                            StringBuilder builder = new StringBuilder();
                            builder.Append(baseText);
                            // The dot count cycles 1, 2, 3, 1, giving "Loading.", "Loading..",
                            // "Loading..." and then back to one dot.
                            for (int i = 0; i < amountOfDots; i++)
                            {
                                builder.Append(".");
                            }
                            amountOfDots++;
                            if (amountOfDots > maxAmountOfDots)
                            {
                                amountOfDots = minAmountOfDots;
                            }
                            loadingText.text = builder.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The loading text and the tap prompt are never both visible. The button's clickability
        /// follows the prompt.
        /// </summary>
        private void AllowButtonClick(bool allow)
        {
            loadingText.enabled = !allow;
            tabAnywhereText.enabled = allow;
            theLoadingScreenButton.enabled = allow;
        }

        /// <summary>
        /// On a replay, the container is destroyed and a PauseEvent with Inactive resumes play. On
        /// a fresh load, the container is hidden and an ad is shown only after the tutorial is
        /// finished. Activation is allowed last, after the ad call.
        /// </summary>
        public void GoToScene()
        {
            if (sameScene)
            {
                Singleton<MainManager>.Instance.ShowAd();
                DestroyImmediate(container);
                EventSystem.Instance.Raise(new PauseEvent(SetToActivity.Inactive));
            }
            else
            {
                container.SetActive(false);
                if (Singleton<GameManager>.Instance.HasFinishedTutorial())
                {
                    Singleton<MainManager>.Instance.ShowAd();
                }
                theLevelLoading.allowSceneActivation = true;
            }
        }
    }
}
