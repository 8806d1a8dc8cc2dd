using Scripts.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Game
{
    /// <summary>
    /// Shows the player's coins, following every change.
    /// </summary>
    public class CoinsButton : MonoBehaviour
    {
        public Model Model;

        public Text CoinsText;

        private void Update()
        {
            if (Model != null)
            {
                CoinsText.text = Model.Coins.ToString();
            }
        }
    }
}
