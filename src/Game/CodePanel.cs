/*
 * Runs the letter-code puzzle. Configure creates one button per character of Letters in shuffled
 * order plus a backspace, and one input slot per character of Word. Letter clicks fill the slots
 * left to right; when the last slot fills, the buttons are disabled and the input is compared with
 * Word. A match raises OnCodeAccepted at once, shows a message and shrinks the panel, and the
 * shrink animation's completion raises OnTaskCompeted. A mismatch shows a message, then clears the
 * unrevealed slots and re-enables the buttons.
 */
using Scripts.Audio;
using Scripts.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Scripts.Game {
    public class CodePanel : MonoBehaviour {
        /// <summary>
        /// Index of the next slot a letter goes into; it equals Word.Length once every slot is
        /// filled.
        /// </summary>
        private int currentInputIndex = 0;
        /// <summary>
        /// Count of letters revealed by Answer; slots below this index are never cleared.
        /// </summary>
        private int currentAnswerIndex = 0;

        private List<InputButton> inputButtons;

        public List<Button> lettersButtons;

        private bool isWordGuessed = false;

        #region <serializable fields>

        #region <data>

        public string Word;
        public string Letters;
        public bool isVibrateAllowed = false;
        
        #endregion

        #region <animator fields>

        public GameObject LetterPrefab;
        public Transform LettersContainer;
        public GridLayoutGroup LettersLayoutGroup;
        public GameObject InputPrefab;
        public Transform InputContainer;
        public ObjectScaler ObjectScaler;

        public GameObject WrongMessage;
        public GameObject CorrectMessage;
        public GameObject BackspacePrefab;
        #endregion
        
        #region controller events
        
        public Action OnCodeAccepted;
        public Action OnTaskCompeted;

        #endregion

        #endregion

        private void Start()
        {
            // The extra 1 counts the backspace button, which shares the container with the letter
            // buttons. For example, 10 letters make 11 buttons and switch the grid constraint
            // count to 3.
            if (Letters.Length + 1 > 10)
            {
                LettersLayoutGroup.constraintCount = 3;
            }
            ObjectScaler.OnAnimationCompleted = OnScalerAnimationCompleted;
        }

        #region <event handlers>

        public void OnLetterClicked(char letter)
        {
            InputButton inputButton = inputButtons[currentInputIndex];
            inputButton.Letter = letter.ToString();
            currentInputIndex++;

            if (currentInputIndex == Word.Length)
            {
                SetUserInteractions(false);
                isWordGuessed = IsInputValid();
                if (isWordGuessed)
                {
                    OnCodeAccepted();
                    ShowCorrectMessage();
                }
                else
                {
                    ShowWrongMessage();
                }
            }
            
            AudioManager.Instance.Play(Sounds.Click2);
        }
        
        public void OnInputClicked(int index)
        {
            ClearInput(index);
            
            AudioManager.Instance.Play(Sounds.Click2);
        }

        public void OnBackspaceClicked()
        {
            // With no letters typed this passes -1, which ClearInput raises to currentAnswerIndex
            // (0, or the number of revealed letters).
            ClearInput(currentInputIndex - 1);
            
            AudioManager.Instance.Play(Sounds.Click2);
        }

        #endregion

        #region <animator's event handlers>

        public void OnScalerAnimationCompleted(ObjectScaler scaler)
        {
            // The scaler also finishes animations when the player opens or closes the panel; a
            // completion counts as finishing the task only after a correct word.
            if (isWordGuessed)
            {
                OnTaskCompeted();
            }
        }
        #endregion

        public void Configure()
        {
            SetupLetters();
            SetupBackspaceButton();
            SetupDisplay();
        }

        public void Answer()
        {
            if (isWordGuessed)
            {
                return;
            }
            if (!ObjectScaler.IsScaled)
            {
                ObjectScaler.IsScaled = true;
            }
            // Clearing from 0 actually starts at currentAnswerIndex, so the typed guess is wiped
            // and the revealed letter lands in the next unrevealed slot. For Word CAT, the first
            // call puts C in slot 0 and the second puts A in slot 1. Revealing the last letter
            // fills the word and triggers the normal check.
            ClearInput(0);
            RevealInput();
        }

        private void SetupLetters()
        {
            lettersButtons = new List<Button>(Letters.Length);
            char[] lettersShuffled = Letters.ToCharArray();
            // ToCharArray returns a new array, so shuffling it leaves Letters unchanged.
            lettersShuffled.Shuffle();

            foreach (char letter in lettersShuffled)
            {
                SetupLetterButton(letter);
            }
        }

        private void SetupLetterButton(char letter)
        {
            var button = Instantiate(LetterPrefab, LettersContainer).GetComponent<Button>();
            // Each listener captures its own letter, so duplicate letters give separate buttons
            // that type the same character.
            button.onClick.AddListener(() => OnLetterClicked(letter));
            Text buttonText = button.GetComponentInChildren<Text>();
            buttonText.text = letter.ToString();
            lettersButtons.Add(button);
        }

        private void SetupBackspaceButton()
        {
            var button = Instantiate(BackspacePrefab, LettersContainer).GetComponent<Button>();
            button.onClick.AddListener(() => OnBackspaceClicked());
            // The backspace is added to lettersButtons so it is disabled and re-enabled together
            // with the letters.
            lettersButtons.Add(button);
        }

        private void SetupDisplay()
        {
            inputButtons = new List<InputButton>(Word.Length);
            currentInputIndex = 0;
            for (int index = 0; index < Word.Length; index++)
            {
                SetupInputButton(index);
            }
        }

        private void SetupInputButton(int index)
        {
            var inputButton = Instantiate(InputPrefab, InputContainer).GetComponent<InputButton>();
            inputButton.Configure(index, Word.Length);
            inputButton.OnInputClicked += OnInputClicked;
            inputButtons.Add(inputButton);
        }

        private string GetFullInput()
        {
            string result = string.Empty;
            inputButtons.ForEach(obj => result += obj.Letter);
            return result;
        }

        private bool IsInputValid()
        {
            return GetFullInput() == Word;
        }

        private void ClearInput(int index = 0)
        {
            // Raising index to currentAnswerIndex keeps revealed letters. Every slot from there to
            // the end is emptied, and typing resumes at that slot. For example, with one revealed
            // letter, clicking slot 3 of a 5-letter word clears slots 3 and 4, and the next letter
            // goes into slot 3.
            int realIndex = Mathf.Max(index, currentAnswerIndex);
            for (int i = realIndex; i < inputButtons.Count; i++)
            {
                InputButton inputButton = inputButtons[i];
                inputButton.Letter = string.Empty;
            }
            currentInputIndex = realIndex;
        }

        private void SetUserInteractions(bool isInteractable)
        {
            lettersButtons.ForEach(obj => obj.interactable = isInteractable);
        }

        private void RevealInput()
        {
            char letterToReveal = Word[currentAnswerIndex];
            currentAnswerIndex++;
            OnLetterClicked(letterToReveal);
        }

        private void ShowMessage(GameObject message, TweenCallback completion)
        {
            // The message's height scales up over 0.3 s, holds for 1 s and scales back over 0.3 s;
            // then the message is hidden and completion runs, about 1.6 s in all.
            Sequence animator = DOTween.Sequence();

            Tweener appear = message.transform.DOScaleY(1f, 0.3f);
            Tweener disappear = message.transform.DOScaleY(0f, 0.3f);
            message.SetActive(true);
            animator.Append(appear);
            animator.AppendInterval(1f);
            animator.Append(disappear);
            animator.OnComplete(() => {
                message.SetActive(false);
                completion();
            });
            animator.Play();
        }

        private void ShowWrongMessage()
        {
            ShowMessage(WrongMessage, () => {
                // Clearing waits for the message to finish, so the wrong guess stays visible while
                // it shows.
                ClearInput(0);
                SetUserInteractions(true);
            });
            if (isVibrateAllowed)
            {
                Handheld.Vibrate();
            }

            AudioManager.Instance.Play(Sounds.CodeWrong);
        }

        private void ShowCorrectMessage()
        {
            ShowMessage(CorrectMessage, () => {
                // Shrinking the panel starts the scaler animation whose completion, with
                // isWordGuessed set, raises OnTaskCompeted.
                ObjectScaler.IsScaled = false;
            });
            
            AudioManager.Instance.Play(Sounds.CodeCorrect);
        }
    }
}
