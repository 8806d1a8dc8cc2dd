/*
 * Base class for the scene canvases. Awake detects a wide screen and widens the CanvasScaler
 * reference width. Start initialises DOTween and builds a fresh Model, then pushes its music and
 * sound settings into the shared AudioManager. It also subscribes to AdManager events and creates
 * a transition prefab under the canvas. NavigateTo plays the transition forward before loading
 * another scene, and Activate plays it backward and then calls the OnSceneActivated hook.
 * Subclasses override OnReward and OnSceneActivated.
 */
using System;
using DG.Tweening;
using Scripts.Core.Utils;
using Scripts.Data;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Audio;
using Scripts.Ads;
using Object = System.Object;

namespace Scripts.Core {
    [RequireComponent(typeof(Canvas))]
    public class BaseScene : MonoBehaviour {
        private SceneTransition transition;
        protected AudioManager audioManager;
        protected AdManager adManager;
        protected Model model;
        protected bool isIpad;
        private CanvasScaler canvasScaler;

        protected virtual void Awake() {
            canvasScaler = GetComponent<CanvasScaler>();
            // Any screen wider than 1500 pixels counts as an iPad. Awake runs before Start, so
            // this flag is already set when Setup and AdjustCanvasIfNeeded read it.
            isIpad = Screen.width > 1500;
            AdjustCanvasIfNeeded();
        }

        protected virtual void Start() {
            DOTween.Init();
            Setup();
        }

        /// <summary>
        /// Removes the handlers that Setup added to the AdManager singleton, so it no longer calls
        /// into this destroyed scene.
        /// </summary>
        private void OnDestroy() {
            adManager.OnReward -= OnReward;
            adManager.OnAdShow -= OnAdShow;
            adManager.OnAdHide -= OnAdHide;
        }

        private void Update() {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                Application.Quit();
            }
        }

        public virtual void OnReward() {
            
        }

        /// <summary>
        /// Music is paused during an ad only when the player has it enabled, so OnAdHide never
        /// turns on music that was switched off.
        /// </summary>
        public void OnAdShow() {
            if (model.Settings.IsMusicOn) {
                audioManager.SetMusicOn(false);
            }            
        }

        public void OnAdHide() {
            if (model.Settings.IsMusicOn) {
                audioManager.SetMusicOn(true);
            }          
        }

        protected virtual void OnSceneActivated() {
            
        }

        public virtual void Activate() {
            audioManager.Play(Sounds.Transition);
            // OnSceneActivated runs as the callback, after the backward transition completes.
            transition.Backward(OnSceneActivated);
        }

        public void NavigateTo(string sceneName, bool shouldUseTransition = true) {
            if (shouldUseTransition) {
                audioManager.Play(Sounds.Transition);
                // The scene loads inside the completion callback, so the forward transition
                // finishes before the switch.
                transition.Forward(() => LoadScene(sceneName));    
            } else {
                LoadScene(sceneName);    
            }
        }

        private void Setup() {
            // Every scene builds its own Model in Start, so settings are reloaded on each scene
            // change.
            model = new Model();

            audioManager = AudioManager.Instance;
            audioManager.SetMusicOn(model.Settings.IsMusicOn);
            audioManager.SetSoundsOn(model.Settings.IsSoundsOn);

            adManager = AdManager.Instance;

            adManager.OnReward += OnReward;
            adManager.OnAdShow += OnAdShow;
            adManager.OnAdHide += OnAdHide;

            transition = CreatePrefabWithName<SceneTransition>("Transition");
        }

        private void AdjustCanvasIfNeeded() {
            if (isIpad) {
                // Only the reference width changes, to 1400; the existing reference height is
                // kept.
                canvasScaler.referenceResolution = new Vector2(1400, canvasScaler.referenceResolution.y);
            }            
        }

        private T CreatePrefabWithName<T>(string prefabName) {
            // The prefab is parented to this canvas, so it is destroyed along with the scene.
            var prefab = Instantiate(Resources.Load("Prefabs/" + prefabName), transform) as GameObject;
            return prefab.GetComponent<T>();
        }

        protected void HideTransition() {
            transition.Hide();
        }

        protected void LoadScene(string sceneName) {
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }
    }
}
