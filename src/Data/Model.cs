/*
 * Holds coins, current room and pack, opened level and the three switches in public fields, read
 * once from PlayerPrefs in the constructor. Nothing is written until Save, which stores all of
 * them and flushes, so callers change fields and then call Save themselves.
 */
using System;
using UnityEngine;

namespace Scripts.Data
{
    /// <summary>
    /// The application state. A new model loads what was saved through PlayerPrefs.
    /// </summary>
    public class Model
    {
        private const int InitialCoins = 100;

        /// <summary>
        /// Room counts per pack; they must match the rooms that GameData holds.
        /// </summary>
        private const int EnRoomsCount = 25;
        private const int RuRoomsCount = 3;

        public Settings Settings = new Settings();
        public Progress Progress = new Progress();
        public int CurrentRoom;
        public Pack CurrentPack;
        public int Coins;

        public Model()
        {
            // First-run defaults: room 1, pack EN, 100 coins, opened level 1, and all switches on.
            CurrentRoom = PlayerPrefs.GetInt("CurrentRoom", 1);
            // Enum.Parse throws ArgumentException if the saved pack text names no Pack member.
            CurrentPack = (Pack)Enum.Parse(typeof(Pack), PlayerPrefs.GetString("CurrentPack", Pack.EN.ToString()));
            Coins = PlayerPrefs.GetInt("Coins", InitialCoins);
            Progress.OpenedLevel = PlayerPrefs.GetInt("OpenedLevel", Progress.OpenedLevel);
            Settings.IsMusicOn = PlayerPrefs.GetInt("IsMusicOn", 1) == 1;
            Settings.IsSoundsOn = PlayerPrefs.GetInt("IsSoundsOn", 1) == 1;
            Settings.IsVibrationOn = PlayerPrefs.GetInt("IsVibrationOn", 1) == 1;
        }

        public int GetMaxLevel()
        {
            // Any pack other than RU counts 25 rooms.
            return CurrentPack == Pack.RU ? RuRoomsCount : EnRoomsCount;
        }

        public void Save()
        {
            PlayerPrefs.SetInt("CurrentRoom", CurrentRoom);
            PlayerPrefs.SetString("CurrentPack", CurrentPack.ToString());
            PlayerPrefs.SetInt("Coins", Coins);
            PlayerPrefs.SetInt("OpenedLevel", Progress.OpenedLevel);
            PlayerPrefs.SetInt("IsMusicOn", Settings.IsMusicOn ? 1 : 0);
            PlayerPrefs.SetInt("IsSoundsOn", Settings.IsSoundsOn ? 1 : 0);
            PlayerPrefs.SetInt("IsVibrationOn", Settings.IsVibrationOn ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
