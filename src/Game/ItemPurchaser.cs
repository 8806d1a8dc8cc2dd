using Scripts.Data;

namespace Scripts.Game
{
    /// <summary>
    /// Spends coins on items. When coins are short it opens the coin shop and spends nothing.
    /// </summary>
    public class ItemPurchaser
    {
        private readonly Model model;
        private readonly GameUIController gameUIController;

        public ItemPurchaser(Model model, GameUIController gameUIController)
        {
            this.model = model;
            this.gameUIController = gameUIController;
        }

        public bool BuyItemWithPrice(int price)
        {
            if (model.Coins < price)
            {
                gameUIController.CoinsShopPopUp.gameObject.SetActive(true);
                return false;
            }
            model.Coins -= price;
            model.Save();
            return true;
        }
    }
}
