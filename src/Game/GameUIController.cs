/*
 * Owns the in-game HUD and popups. SetModel must be called first: it stores the model, creates the
 * single ItemPurchaser shared by the hint popup and the answer button, wires the popups and fills
 * the HUD. Showing or hiding the HUD fades both panels and toggles their raycast blocking. A fresh
 * room completion popup is created under PopUps on each request.
 */
using Scripts.Ads;
using Scripts.Audio;
using Scripts.Data;
using Scripts.Shops;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;

namespace Scripts.Game {
    public class GameUIController : MonoBehaviour {
        #region component references

        /// <summary>
        /// A reference to the application state. It is injected to the GameUIController component.
        /// </summary>
        private Model model;
        
        /// <summary>
        /// Built in SetModel and shared, so hint and answer purchases go through the same model.
        /// </summary>
        private ItemPurchaser itemPurchaser;

        #endregion

        #region serializable fields

        [SerializeField]
        private CanvasGroup topPanel;

        [SerializeField]
        private CanvasGroup bottomPanel;
        
        public Transform PopUps;

        public CoinsShowPopUp CoinsShopPopUp;

        public HintsPopup HintPopup;

        public PausePopUp PausePopUp;

        public RewardPopUp RewardPopUp;

        public CoinsButton CoinsButton;

        public AnswerButton AnswerButton;

        public Button AdButton;

        public LevelText LevelText;

        [SerializeField]
        public GameObject roomCompletedPopUpPrefab;

        #endregion

        #region <event handlers>

        public void OnCoinsPurchased(int coins)
        {
            // The added coins are saved at once with the rest of the model.
            model.Coins += coins;
            model.Save();

            AudioManager.Instance.Play(Sounds.CoinsPurchased);
        }  
        
        #endregion

        /// <summary>
        /// Injects model to the controller and setups popups and HUD.
        /// </summary>
        /// <param name="model"></param>
        public void SetModel(Model model)
        {
            this.model = model;
            itemPurchaser = new ItemPurchaser(model, this);
            
            SetupPopUps();
            SetupHUD();
        }

        #region <controlling HUD>

        /// <summary>
        /// Input blocking switches at once while the fade is still running; passing false for
        /// shouldAnimate makes the fade take zero seconds.
        /// </summary>
        public void SetHUDVisible(bool visible, bool shouldAnimate = true)
        {
            SetPanelVisilbe(topPanel, visible, shouldAnimate);
            SetPanelVisilbe(bottomPanel, visible, shouldAnimate);

            SetHUDEnabled(visible);
        }

        public void UpdateHUD()
        {
            LevelText.Number = model.CurrentRoom;
        }

        /// <summary>
        /// Unlike SetHUDVisible, this leaves opacity as it is and only stops or allows clicks.
        /// </summary>
        public void SetHUDEnabled(bool enabled)
        {
            SetPanelEnabled(topPanel, enabled);
            SetPanelEnabled(bottomPanel, enabled);
        }

        #endregion

        #region <controlling pop ups>

        public RoomCompletedPopUp CreateRoomCompletedPopUp()
        {
            // Every call creates a new popup instance and gives it the model.
            GameObject roomCompletedObject = Instantiate(roomCompletedPopUpPrefab, PopUps);
            var roomCompletedController = roomCompletedObject.GetComponent<RoomCompletedPopUp>();
            roomCompletedController.Model = model;
            
            return roomCompletedController;
        }

        private void SetupPopUps()
        {
            CoinsShopPopUp.OnCoinsPurchased = OnCoinsPurchased;

            HintPopup.Model = model;
            HintPopup.ItemPurchaser = itemPurchaser;

            PausePopUp.SetModel(model);

            RewardPopUp.Model = model;
        }

        private void SetupHUD()
        {
            CoinsButton.Model = model;
            AnswerButton.ItemPurchaser = itemPurchaser;
            // Shows the same 50 that AnswerButton charges.
            AnswerButton.PriceText.text = 50.ToString();
            // The rewarded video is requested directly from the AdManager singleton, not through
            // Game.
            AdButton.onClick.AddListener(AdManager.Instance.ShowRewardedVideo);

            UpdateHUD();
        }

        #endregion

        #region <helpers>

        private void SetPanelVisilbe(CanvasGroup panel, bool visible, bool shouldAnimate)
        {
            int toValue = visible ? 1 : 0;
            float duration = shouldAnimate ? 0.3f : 0;
            // DOFade tweens the group's alpha, and a zero duration jumps straight to the target.
            panel.DOFade(toValue, duration);
        }

        private void SetPanelEnabled(CanvasGroup panel, bool isEnabled)
        {
            panel.blocksRaycasts = isEnabled;
        }

        #endregion
    }
}
