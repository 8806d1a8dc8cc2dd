/*
 * Drives a play session. It builds the current room and a hidden next room from the pack's room
 * data, wires their events, and hooks the HUD and popups to its handlers. An accepted code shows
 * the next room shrunk and offset behind the current one and locks input. A completed room shows
 * the completion popup, then advances and saves progress. Opening the door zooms into it, then
 * swaps the rooms and builds a new next room. Interstitials are considered when the scene
 * activates and after each room change.
 */
using System;
using Scripts.Audio;
using Scripts.Core;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using Scripts.Data;

namespace Scripts.Game
{
    /// <summary>
    /// Responsible for setting up the game state, also handles player interaction with UI.
    /// </summary>
    [RequireComponent(typeof(GameData))]
    [RequireComponent(typeof(GameUIController))]
    public class Game : BaseScene
    {
        private GameData gameData;
        private GameUIController gameUIController;

        private GameObject currentRoom;
        private GameObject nextRoom;
        
        #region serializable fields

        [SerializeField]
        private Transform rooms;

        [SerializeField]
        private Transform hud;

        [SerializeField]
        private GameObject commingSoonPrefab;

        #endregion
        
        #region <lifecycle>

        protected override void Start()
        {
            base.Start();

            Setup();
            Activate();
        }

        public override void OnReward()
        {
            gameUIController.RewardPopUp.Show();
        }

        public override void Activate()
        {
            // For the first room the HUD is hidden instantly and then faded in, in place of the
            // base activation.
            if (model.CurrentRoom == 1)
            {
                gameUIController.SetHUDVisible(false, false);
                HideTransition();
                gameUIController.SetHUDVisible(true);
            }
            else
            {
                base.Activate();
            }
        }

        protected override void OnSceneActivated()
        {
            base.OnSceneActivated();
            ShowInterstitialIfNeeded();
        }

        #endregion

        #region <event handlers>

        public void OnCodeAccepted()
        {
            PrepareNextRoomForAnimation();

            // Lock current room
            // It prevents user from interaction during animation
            GetCurrentRoom().Lock();
            // HUD input stays off until StartNextRoom shows the HUD again.
            gameUIController.SetHUDEnabled(false);
        }

        public void OnRoomCompleted()
        {
            // The popup is built before the model advances, so it shows the number of the room
            // just solved and decides the reward from the values before the advance.
            ShowRoomCompletedPopUp();
            
            // Open level only when user passess new level
            model.Progress.OpenedLevel = Math.Max(model.CurrentRoom + 1, model.Progress.OpenedLevel);
            
            // CurrentRoom is capped at the last level, so finishing that level keeps CurrentRoom
            // there. For example, solving room 5 of 30 with OpenedLevel 5 sets both values to 6.
            model.CurrentRoom = Math.Min(model.CurrentRoom + 1, model.GetMaxLevel());
            model.Save();
        }

        public void OnDoorOpened()
        {
            // The door's position sets the zoom target, and the next room is set up only after the
            // animation ends.
            Transform door = currentRoom.GetComponentInChildren<Door>().transform;

            gameUIController.SetHUDVisible(false);
            AnimateMoveToNextRoomForDoor(door, () => {
                StartNextRoom();
            });
        }

        public void OnNavigateToNextRoom()
        {
            GetCurrentRoom().OpenDoor();
        }

        public void OnKeyPurchased()
        {
            // The key completes the room as a solved code does; the popup's Next opens the door.
            OnCodeAccepted();
            OnRoomCompleted();
        }

        public void OnAnswerPurchased()
        {
            GetCurrentRoom().Answer();
        }

        public void OnNavigateToMenu()
        {
            NavigateTo("Menu", true);
        }

        public void OnNavigateToLevels()
        {
            NavigateTo("Levels", true);
        }
        
        #endregion

        #region <setup>

        private void Setup()
        {
            gameData = GetComponent<GameData>();
            gameUIController = GetComponent<GameUIController>();

            gameUIController.SetModel(model);
            gameUIController.PausePopUp.OnNavigateToMenu = OnNavigateToMenu;
            gameUIController.PausePopUp.OnNavigateToLevels = OnNavigateToLevels;
            gameUIController.HintPopup.OnKeyPurchased = OnKeyPurchased;
            gameUIController.AnswerButton.OnAnswerPurchased = OnAnswerPurchased;
            
            SetupCurrentRoom();
            SetupNextRoom();

            SetupHints();
        }

        private void SetupCurrentRoom()
        {
            currentRoom = CreateRoom(model.CurrentRoom);
        }

        private void SetupNextRoom()
        {
            // Past the last room CreateRoom returns null and the coming-soon prefab takes its
            // place; as the first sibling it is drawn behind the current room.
            nextRoom = CreateRoom(model.CurrentRoom + 1) ?? CreateCommingSoonRoom();
            nextRoom.SetActive(false);
            nextRoom.transform.SetAsFirstSibling();
        }

        private void SetupHints()
        {
            var hints = GetCurrentRoomData().Hints;
            // HintPopup receives the current room's hints and word, so this must run again
            // whenever the current room changes.
            gameUIController.HintPopup.SetHints(hints, GetCurrentRoomData().Word);
        }

        #endregion

        #region <animator>

        private static class NextRoomAnimations
        {
            public const float InitialScale = 0.84f;
            public const int InitialPositionOffset = 100;
        }

        private void PrepareNextRoomForAnimation()
        {
            Transform door = currentRoom.GetComponentInChildren<Door>().transform;

            nextRoom.SetActive(true);

            nextRoom.transform.localScale = new Vector3(NextRoomAnimations.InitialScale, NextRoomAnimations.InitialScale, 1f);
            Vector3 position = nextRoom.transform.position;
            // The next room is shifted 100 units toward the door's side. A door at local x -200
            // moves it left, and any x of 0 or more moves it right.
            position.x += Mathf.Sign(door.localPosition.x) * NextRoomAnimations.InitialPositionOffset;
            nextRoom.transform.position = position;

            // The next room stays locked until StartNextRoom unlocks it once it becomes current.
            nextRoom.GetComponent<BaseRoom>().Lock();
        }

        private void AnimateMoveToNextRoomForDoor(Transform door, Action onComplete)
        {
            const float animationDuration = 1f;

            Sequence animator = DOTween.Sequence();

            var currentRoomRect = currentRoom.transform as RectTransform;
            var doorRect = door as RectTransform;

            // Zooming by room height over door height makes the door fill the room's height. For
            // example, a 1600-high room and a 400-high door give 4, and the relative move by -4
            // times the door's local position brings the door's point back to where the room's
            // origin was.
            float scaleMultiplier = currentRoomRect.rect.height / doorRect.rect.height;
            var currentRoomScale = new Vector3(scaleMultiplier, scaleMultiplier, 1f);
            Vector3 currentRoomPosition = -scaleMultiplier * door.transform.localPosition;
            Tweener currentRoomScalerTweener = currentRoom.transform.DOScale(currentRoomScale, animationDuration);
            Tweener currentRoomMoverTweener = currentRoom.transform.DOLocalMove(currentRoomPosition, animationDuration).SetRelative(true);
            Tweener currentRoomFadeTweener = currentRoom.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);

            // This undoes the offset applied in PrepareNextRoomForAnimation while the next room
            // grows back to full scale.
            float nextRoomOffset = -Mathf.Sign(door.localPosition.x) * NextRoomAnimations.InitialPositionOffset;
            Tweener nextRoomScaleTweener = nextRoom.transform.DOScale(Vector3.one, animationDuration).SetEase(Ease.OutCubic);
            Tweener nextRoomMoveTweener = nextRoom.transform.DOMoveX(nextRoomOffset, animationDuration).SetRelative(true);

            const int animationDelayMs = 500;
            // Timeline: a 0.5 s pause, then 1 s in which the current room zooms and moves while
            // the next room scales and slides, then a 0.3 s fade of the current room before
            // onComplete.
            animator.AppendInterval(animationDelayMs / 1000f);
            animator.Append(currentRoomScalerTweener);
            animator.Join(currentRoomMoverTweener);
            animator.Join(nextRoomScaleTweener);
            animator.Join(nextRoomMoveTweener);
            animator.Append(currentRoomFadeTweener);
            
            animator.OnComplete(() => onComplete());

            animator.Play();
            
            AudioManager.Instance.Play(Sounds.FootSteps);
        }

        #endregion

        #region <helpers>

        private GameObject CreateRoom(int roomNumber)
        {
            RoomData roomData = GetRoomData(roomNumber);
            if (roomData == null)
            {
                return null;
            }

            GameObject roomPrefab = roomData.RoomPrefab;

            GameObject roomObject = Instantiate(roomPrefab, rooms);
            var room = roomObject.GetComponent<BaseRoom>();
            // The events are assigned before Configure, because Configure copies OnRoomCompleted
            // into the code panel.
            room.OnCodeAccepted = OnCodeAccepted;
            room.OnRoomCompleted = OnRoomCompleted;
            room.OnDoorOpened = OnDoorOpened;
            room.Configure(roomData, model.Settings.IsVibrationOn);

            return roomObject;
        }

        private GameObject CreateCommingSoonRoom()
        {
            
            return Instantiate(commingSoonPrefab, rooms);
        }

        private void StartNextRoom()
        {
            // nextRoom already holds the room for the advanced model.CurrentRoom, so SetupNextRoom
            // now builds the one after it.
            Destroy(currentRoom);
            currentRoom = nextRoom;
            SetupNextRoom();
            SetupHints();

            GetCurrentRoom().Unlock();
            gameUIController.UpdateHUD();
            gameUIController.SetHUDVisible(true);

            ShowInterstitialIfNeeded();
        }

        private void ShowRoomCompletedPopUp()
        {
            RoomCompletedPopUp roomCompletedPopUp = gameUIController.CreateRoomCompletedPopUp();
            roomCompletedPopUp.RoomNumber = model.CurrentRoom.ToString();
            roomCompletedPopUp.ShouldReward = ShouldRewardForCompletedRoom();
            roomCompletedPopUp.OnNavigateToMenu = OnNavigateToMenu;
            roomCompletedPopUp.OnNavigateToLevels = OnNavigateToLevels;
            roomCompletedPopUp.OnNavigateToNextRoom = OnNavigateToNextRoom;

            roomCompletedPopUp.Show();
        }

        private bool ShouldRewardForCompletedRoom()
        {
            // A reward is given only when the room being finished is the furthest opened one and
            // not the last level, so replaying earlier rooms earns nothing.
            bool isCompletingMaxUnlockedLevel = model.CurrentRoom == model.Progress.OpenedLevel;
            bool isMaxLevel = model.CurrentRoom == model.GetMaxLevel();
            return isCompletingMaxUnlockedLevel && !isMaxLevel;
        }

        private void ShowInterstitialIfNeeded()
        {
            if (ShouldShowInterstitial())
            {
                adManager.ShowInterstitial();
            }
        }

        private bool ShouldShowInterstitial()
        {
            // No interstitials below room 23; from there, only even-numbered rooms show one, for
            // example 24 and 26 but not 25.
            if (model.CurrentRoom < 23)
            {
                return false;
            }
            int displayingRoomCooldown = 2;
            return (model.CurrentRoom % displayingRoomCooldown) == 0;
        }

        private RoomData GetRoomData(int roomNumber)
        {
            // Room numbers are 1-based. A number beyond the pack's data returns null, which
            // callers treat as no room.
            int index = roomNumber - 1;
            RoomData[] roomsData = gameData.GetForPack(model.CurrentPack);
            if (index >= roomsData.Length)
            {
                return null;
            }
            return roomsData[index];
        }

        private RoomData GetCurrentRoomData()
        {
            return GetRoomData(model.CurrentRoom);
        }

        private BaseRoom GetCurrentRoom()
        {
            return currentRoom.GetComponent<BaseRoom>();
        }

        #endregion
    }
}
