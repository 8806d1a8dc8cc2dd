using System;
using Scripts.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Game
{
    /// <summary>
    /// Shows the current room's hints and sells the key that opens its door.
    /// </summary>
    public class HintsPopup : MonoBehaviour
    {
        public const int KeyPrice = 100;

        public Model Model;

        public ItemPurchaser ItemPurchaser;

        public Action OnKeyPurchased;

        public Text HintsText;

        public void SetHints(string[] hints, string word)
        {
            HintsText.text = string.Join("\n", hints);
        }

        public void OnKeyButtonClicked()
        {
            if (ItemPurchaser.BuyItemWithPrice(KeyPrice))
            {
                gameObject.SetActive(false);
                OnKeyPurchased();
            }
        }
    }
}
