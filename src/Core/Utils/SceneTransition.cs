using DG.Tweening;
using UnityEngine;

namespace Scripts.Core.Utils
{
    /// <summary>
    /// A cover over the whole screen between scenes. It covers the screen at first and takes taps only
    /// while it shows.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class SceneTransition : MonoBehaviour
    {
        private const float FadeDuration = 0.5f;

        public void Forward(TweenCallback callback)
        {
            Fade(1f, callback);
        }

        public void Backward(TweenCallback callback)
        {
            Fade(0f, callback);
        }

        public void Hide()
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
            canvasGroup.blocksRaycasts = false;
        }

        private void Fade(float alpha, TweenCallback callback)
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = true;
            canvasGroup.DOFade(alpha, FadeDuration).OnComplete(() => {
                canvasGroup.blocksRaycasts = alpha > 0f;
                callback();
            });
        }
    }
}
