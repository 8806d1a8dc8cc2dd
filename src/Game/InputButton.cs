/*
 * One answer slot: it shows a letter, reports its own index when clicked, and sizes its font from
 * the word length.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Game {
    public class InputButton : MonoBehaviour {
        [SerializeField]
        Text Text;

        public string Letter
        {
            get
            {
                return Text.text;
            }
            set
            {
                Text.text = value;
            }
        }

        public Action<int> OnInputClicked;

        private int[] textSizes;
        private int buttonIndex;
        private int wordLength;

        private void Start()
        {
            // There is one font size per word length, from index 0 for one letter up to index 8
            // for nine or more. Configure runs right after instantiation, before Start reads
            // wordLength.
            textSizes = new int[] { 300, 300, 250, 200, 170, 150, 120, 100, 80 };
            Text.fontSize = GetTextSizeForLength(wordLength);
        }

        public void OnButtonClicked()
        {
            OnInputClicked(buttonIndex);
        }

        public void Configure(int buttonIndex, int wordLength)
        {
            this.buttonIndex = buttonIndex;
            this.wordLength = wordLength;
        }

        private int GetTextSizeForLength(int length)
        {
            // For example, a 4-letter word uses index 3, size 200, and 12 letters clamp to index
            // 8, size 80.
            int index = Mathf.Min(length, textSizes.Length) - 1;
            return textSizes[index];
        }
    }
}
