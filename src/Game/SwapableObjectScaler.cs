/*
 * Scales a separate animated object instead of itself. Before scaling up it hides the static
 * object and shows the animated one. After scaling down finishes, and after the completion
 * callback runs, it swaps them back.
 */
using UnityEngine;

namespace Scripts.Game
{
    public class SwapableObjectScaler : ObjectScaler
    {
        public GameObject StaticObject;
        public GameObject AnimatibleObject;

        protected override Transform GetTarget()
        {
            return AnimatibleObject.transform;
        }

        protected override void UpdateUI()
        {
            if (IsScaled)
            {
                StaticObject.SetActive(false);
                AnimatibleObject.SetActive(true);
            }
            base.UpdateUI();
        }

        protected override void OnUpdateUICompleted()
        {
            base.OnUpdateUICompleted();
            if (!IsScaled)
            {
                StaticObject.SetActive(true);
                AnimatibleObject.SetActive(false);
            }
        }
    }
}
