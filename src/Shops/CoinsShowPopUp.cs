using System;
using Billing;
using UnityEngine;

namespace Scripts.Shops
{
    /// <summary>
    /// The coin shop. A pack's coins are given only once the billing service says it is paid.
    /// </summary>
    public class CoinsShowPopUp : MonoBehaviour
    {
        public static readonly string[] ProductIds = { "coins_100", "coins_500" };
        public static readonly int[] PackCoins = { 100, 500 };

        public Action<int> OnCoinsPurchased;

        public void OnBuyClicked(int pack)
        {
            Store.Purchase(ProductIds[pack], isPaid => {
                if (isPaid)
                {
                    OnCoinsPurchased(PackCoins[pack]);
                }
            });
        }
    }
}
