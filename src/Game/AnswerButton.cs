/*
 * Charges a fixed price of 50 through the shared ItemPurchaser when clicked, and raises
 * OnAnswerPurchased only if that purchase succeeds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Game
{
    public class AnswerButton : MonoBehaviour
    {
        public Text PriceText;

        public ItemPurchaser ItemPurchaser;

        public Action OnAnswerPurchased;

        public void OnAnswerButtonClicked()
        {
            if (ItemPurchaser.BuyItemWithPrice(50))
            {
                OnAnswerPurchased();
            }
        }
    }
}
