/*
 * SetModel must come first, because every switch handler and the label refresh read the model.
 * Each switch click flips one setting, passes music and sounds on to AudioManager, saves the whole
 * model and rewrites all three labels. Menu and Levels only invoke their actions, which the owner
 * must assign before a click.
 */
using System;
using Scripts.Audio;
using Scripts.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Game
{
    /// <summary>
    /// Leaves to the menu or the levels, and switches music, sounds and vibration.
    /// </summary>
    public class PausePopUp : MonoBehaviour
    {
        private Model model;

        /// <summary>
        /// Invoked directly, so an action left unassigned throws NullReferenceException on click.
        /// </summary>
        public Action OnNavigateToMenu;

        public Action OnNavigateToLevels;

        public Text MusicText;

        public Text SoundsText;

        public Text VibrationText;

        public void SetModel(Model model)
        {
            this.model = model;
            UpdateSwitches();
        }

        public void OnMenuClicked()
        {
            OnNavigateToMenu();
        }

        public void OnLevelsClicked()
        {
            OnNavigateToLevels();
        }

        public void OnMusicClicked()
        {
            model.Settings.IsMusicOn = !model.Settings.IsMusicOn;
            AudioManager.Instance.SetMusicOn(model.Settings.IsMusicOn);
            SaveSettings();
        }

        public void OnSoundsClicked()
        {
            model.Settings.IsSoundsOn = !model.Settings.IsSoundsOn;
            AudioManager.Instance.SetSoundsOn(model.Settings.IsSoundsOn);
            SaveSettings();
        }

        /// <summary>
        /// Rooms read this setting when they are built, so it applies from the next room.
        /// </summary>
        public void OnVibrationClicked()
        {
            model.Settings.IsVibrationOn = !model.Settings.IsVibrationOn;
            SaveSettings();
        }

        private void SaveSettings()
        {
            model.Save();
            UpdateSwitches();
        }

        private void UpdateSwitches()
        {
            // Each label reads, for example, Music on or Music off.
            MusicText.text = "Music " + (model.Settings.IsMusicOn ? "on" : "off");
            SoundsText.text = "Sounds " + (model.Settings.IsSoundsOn ? "on" : "off");
            VibrationText.text = "Vibration " + (model.Settings.IsVibrationOn ? "on" : "off");
        }
    }
}
