/*
 * Makes a door image shake, with optional phone vibration, when clicked and fade out when opened,
 * blocking pointer hits on its Image while either animation runs.
 */
namespace Scripts.Core {
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using Debug = Messenger;


    [RequireComponent(typeof(Image))]
    public class Door : MonoBehaviour {

        Image image;
        public bool isVibrateAllowed;

        public void Start() {
            this.image = GetComponent<Image>();
        }

        public void OnClick() {
            this.SetUserInteraction(false);
            // Clicks are ignored for the 0.3-second shake, then accepted again on completion.
            this.transform.DOShakePosition(0.3f, 10f, 10, 100f, false).OnComplete(() => {
                this.SetUserInteraction(true);
            });

            if (this.isVibrateAllowed) {
                Handheld.Vibrate();
            }
        }

        public void Open(TweenCallback callback) {
            this.SetUserInteraction(false);
            // Waits 0.5 s, fades alpha to 0 over 1 s, then runs the callback; interaction stays
            // off afterwards.
            this.image.DOFade(0f, 1f).SetDelay(0.5f).OnComplete(callback);
        }

        void SetUserInteraction(bool isInteractable) {
            this.image.raycastTarget = isInteractable;
        }
    }
}
