/*
 * Wraps one puzzle room. On Awake it spawns a code panel at a placeholder, and Configure feeds the
 * panel the room's word and letters and chains the panel's callbacks to the room's own events. An
 * accepted code hides the door blockers before OnCodeAccepted is raised, and a finished task
 * raises OnRoomCompleted. OpenDoor shrinks any enlarged child objects before opening the door and
 * raising OnDoorOpened. Lock and Unlock switch input off and on through the room's CanvasGroup.
 */
using UnityEngine;
using DG.Tweening;
using Scripts.Core;
using System;

namespace Scripts.Game {
    [RequireComponent(typeof(CanvasGroup))]
    public class BaseRoom : MonoBehaviour {
        private CodePanel codePanel;

        #region serializable fields

        [SerializeField]
        private GameObject codePlaceholder;

        [SerializeField]
        private GameObject codePrefab;

        [SerializeField]
        private Door door;
        
        [SerializeField]
        private GameObject[] doorBlockers;

        #endregion

        #region events

        public Action OnDoorOpened;
        public Action OnCodeAccepted;
        public Action OnRoomCompleted;

        #endregion

        #region lifecycle

        private void Awake()
        {
            SetupCodePanel();
        }

        #endregion

        /// <summary>
        /// Callers must assign OnRoomCompleted before calling this, because its delegate value is
        /// copied into the panel here and later reassignment does not reach it. Both strings are
        /// upper-cased so letters typed from Letters compare consistently with Word.
        /// </summary>
        public void Configure(RoomData roomData, bool isVibrateAllowed)
        {
            codePanel.OnCodeAccepted = () => {
                HideDoorBlockers();
                OnCodeAccepted();
            };
            codePanel.OnTaskCompeted = OnRoomCompleted;
            codePanel.Word = roomData.Word.ToUpper();
            codePanel.Letters = roomData.Letters.ToUpper();
            codePanel.isVibrateAllowed = isVibrateAllowed;
            codePanel.Configure();

            door.isVibrateAllowed = isVibrateAllowed;
        }

        public void OpenDoor()
        {
            CloseOverlays();
            door.Open(() => OnDoorOpened());
        }

        public void Lock()
        {
            SetEnabled(false);
        }

        public void Unlock()
        {
            SetEnabled(true);
        }

        public void Answer()
        {
            codePanel.Answer();
        }

        private void CloseOverlays()
        {
            // Resetting each scaled ObjectScaler animates it back to its resting scale and
            // position before the door opens.
            var transformers = GetComponentsInChildren<ObjectScaler>();
            foreach (ObjectScaler transformer in transformers)
            {
                if (transformer.IsScaled)
                {
                    transformer.IsScaled = false;
                }
            }
        }

        private void HideDoorBlockers()
        {
            foreach(GameObject doorBlocker in doorBlockers)
            {
                doorBlocker.SetActive(false);
            }
        }

        private void SetupCodePanel()
        {
            // Without either reference the room keeps no code panel, and the placeholder is left
            // in place.
            if (!codePrefab || !codePlaceholder)
            {
                return;
            }
            GameObject codePanelObject = Instantiate(codePrefab, transform);
            codePanelObject.transform.position = codePlaceholder.transform.position;

            codePanel = codePanelObject.GetComponentInChildren<CodePanel>();
            // The panel starts hidden, and the placeholder is destroyed because only its position
            // was needed.
            codePanel.gameObject.SetActive(false);

            Destroy(codePlaceholder);
        }

        private void SetEnabled(bool isEnabled)
        {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = isEnabled;
        }
    }
}
