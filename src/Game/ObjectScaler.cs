using Scripts.Audio;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

namespace Scripts.Game {
    /// <summary>
    /// This class responsible for rescalling of target from current state to another one
    /// It also works with overlay, which disappear when scaled state is off and close the scaled target when user clicks on overlay
    /// </summary>
    [RequireComponent(typeof(EventTrigger))]
    [RequireComponent(typeof(RectTransform))]
    public class ObjectScaler : MonoBehaviour {
        /// <summary>
        /// Returns true if component currently in the active, scaled state.
        /// </summary>
        public bool IsScaled
        {
            // Reading has no side effects; assigning always replays the tween, even when the value
            // is unchanged.
            get
            {
                return isScaled;
            }
            set
            {
                // Setting the flag starts the scale and move tweens through UpdateUI, so callers
                // change state only through this property.
                isScaled = value;
                UpdateUI();
            }
        }
        /// <summary>
        /// Specifies wether the current state actually allows user to mark the object as Scaled.
        /// </summary>
        public bool IsScaledActive = true;
        /// <summary>
        /// Positions before scaling.
        /// </summary>
        private Vector3 initialScale;
        private Vector3 initialPosition;
        /// <summary>
        /// Overlay reference, uses for clicking when this same object is scaled.
        /// </summary>
        private GameObject overlay;

        private bool isScaled = false;
        private bool IsTargetSetup = false;

        public GameObject OverlayPrefab;

        public Sounds ClickSound;

        public Action<ObjectScaler> OnAnimationCompleted;

        /// <summary>
        /// Start method.
        /// It uses for preparing object - reference on EventTrigger component.
        /// </summary>
        private void Start()
        {
            SetupEventTrigger();
            SetupOverlay();
        }

        /// <summary>
        /// Event is fired when user clicks on the sacaled object.
        /// </summary>
        /// <param name="data"></param>
        public void OnTargetClicked(BaseEventData data)
        {
            // Once scaled, a click can only unscale it while IsScaledActive is true; an unscaled
            // object can still be scaled.
            if (IsScaled && !IsScaledActive)
            {
                return;
            }
            IsScaled = !IsScaled;
            PlayClickSound();
        }

        /// <summary>
        /// This method calls when application runs at first time.
        /// Here, we asign all event handlers to their triggers.
        /// </summary>
        private void SetupEventTrigger()
        {
            var trigger = GetComponent<EventTrigger>();
            
            var clickEvent = new EventTrigger.Entry();
            clickEvent.eventID = EventTriggerType.PointerClick;
            // The listener is added at runtime, so a PointerClick entry set in the Inspector would
            // fire as well.
            clickEvent.callback.AddListener(OnTargetClicked);
            
            trigger.triggers.Add(clickEvent);
        }

        private void SetupTarget()
        {
            // The first UpdateUI call captures the rest pose, so the target must be in its rest
            // state before the object is first scaled.
            Transform target = GetTarget();
            initialScale = target.localScale;
            initialPosition = target.position;
            IsTargetSetup = true;
        }

        private void SetupOverlay()
        {
            if (OverlayPrefab == null)
            {
                return;
            }
            // The overlay is a sibling of this object, not a child, so it can sit behind the
            // raised object and still cover the rest of the parent.
            overlay = Instantiate(OverlayPrefab, transform.parent);
            overlay.SetActive(false);
            // The overlay prefab must carry a Button; a click on it always unscales.
            var button = overlay.GetComponent<Button>();
            button.onClick.AddListener(() => {
                IsScaled = false;
                PlayClickSound();
            });
        }

        protected virtual void UpdateUI()
        {
            if (!IsTargetSetup)
            {
                SetupTarget();
            }

            // Scaled state always uses unit scale, whatever the rest scale was.
            Vector3 scale = IsScaled ? Vector3.one : initialScale;
            Vector3 position = IsScaled ? GetCenterPosition() : initialPosition;
            Transform target = GetTarget();

            if (overlay != null)
            {
                // The overlay is raised first and this object after it, so this object ends up
                // drawn above the overlay.
                overlay.transform.SetAsLastSibling();
            }
            transform.SetAsLastSibling();

            // Only the scale tween reports completion; the move tween has the same 0.5 second
            // length, so both finish together.
            target.DOScale(scale, 0.5f).OnComplete(OnUpdateUICompleted);
            target.DOMove(position, 0.5f);
            if (overlay != null)
            {
                overlay.SetActive(IsScaled);
            }
        }

        protected virtual void OnUpdateUICompleted()
        {
            if (OnAnimationCompleted != null)
            {
                OnAnimationCompleted(this);
            }
        }
        
        protected virtual Transform GetTarget() {
            return transform;
        }
        
        private Vector3 GetCenterPosition()
        {
            // Integer division: a 1081 pixel wide screen gives x = 540. Z is fixed at 1.
            return new Vector3(Screen.width / 2, Screen.height / 2, 1f);
        }

        private void PlayClickSound()
        {
            AudioManager.Instance.Play(ClickSound);
        }
    }
}
