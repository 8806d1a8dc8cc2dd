using System;
using Scripts.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Game
{
    /// <summary>
    /// Shown once a room is solved. Each button destroys the popup and raises its action.
    /// </summary>
    public class RoomCompletedPopUp : MonoBehaviour
    {
        public const int Reward = 10;

        public Model Model;

        public string RoomNumber;

        /// <summary>
        /// The reward is credited by Show; the caller saves the model.
        /// </summary>
        public bool ShouldReward;

        public Action OnNavigateToMenu;

        public Action OnNavigateToLevels;

        public Action OnNavigateToNextRoom;

        public Text RoomText;

        public Text RewardText;

        public void Show()
        {
            RoomText.text = "Room " + RoomNumber + " completed";
            RewardText.text = ShouldReward ? "+" + Reward : string.Empty;
            if (ShouldReward)
            {
                Model.Coins += Reward;
            }
        }

        public void OnMenuClicked()
        {
            Close(OnNavigateToMenu);
        }

        public void OnLevelsClicked()
        {
            Close(OnNavigateToLevels);
        }

        public void OnNextClicked()
        {
            Close(OnNavigateToNextRoom);
        }

        private void Close(Action navigation)
        {
            Destroy(gameObject);
            navigation();
        }
    }
}
