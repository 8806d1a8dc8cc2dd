/*
 * Writes a number into the Text on the same object; the property can only be set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Game
{
    [RequireComponent(typeof(Text))]
    public class LevelText : MonoBehaviour
    {
        public int Number
        {
            set
            {
                GetComponent<Text>().text = value.ToString();
            }
        }
    }
}
