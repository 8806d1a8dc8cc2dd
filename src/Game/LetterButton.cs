/*
 * Gives a press effect: the front image shrinks to 90% on pointer down and returns to full size on
 * pointer up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Scripts.Game {
    public class LetterButton : MonoBehaviour {
        #region serializable fields

        public Image FrontImage;

        #endregion

        public void OnPointerDown()
        {
            FrontImage.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        }

        public void OnPointerUp()
        {
            FrontImage.transform.localScale = Vector3.one;
        }
    }
}
