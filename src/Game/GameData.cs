/*
 * Holds the room lists for each language pack as inspector-set arrays, and the data for each room:
 * prefab, answer word, letter pool and hints.
 */
using Scripts.Data;
using UnityEngine;

namespace Scripts.Game
{
    /// <summary>
    /// Aggregates game data.
    /// </summary>
    public class GameData : MonoBehaviour
    {
        [SerializeField]
        private RoomData[] enRooms;

        [SerializeField]
        private RoomData[] ruRooms;

        public RoomData[] GetForPack(Pack pack)
        {
            switch (pack)
            {
                case Pack.EN:
                    return enRooms;
                case Pack.RU:
                    return ruRooms;
                default:
                    // Any other pack yields an empty array, so every room lookup for it returns
                    // null.
                    return new RoomData[0];
            }
        }
    }

    /// <summary>
    /// Aggregates room metadata.
    /// </summary>
    [System.Serializable]
    public class RoomData
    {
        public GameObject RoomPrefab;

        public string Word;
        public string Letters;
        public string[] Hints;
    }
}
