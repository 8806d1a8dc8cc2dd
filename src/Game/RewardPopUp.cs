using Scripts.Data;
using UnityEngine;

namespace Scripts.Game
{
    /// <summary>
    /// Credits the coins for a rewarded ad watched to the end.
    /// </summary>
    public class RewardPopUp : MonoBehaviour
    {
        public const int Reward = 25;

        public Model Model;

        public void Show()
        {
            Model.Coins += Reward;
            Model.Save();
            gameObject.SetActive(true);
        }
    }
}
