/*
 * Holds notification messages meant for display inside the game's UI.
 */
namespace Game
{
    public abstract class UINotification
    {
        protected UINotification() { }
    }

    public class IAPPurchaseUINotification : UINotification
    {
        public IAPRef iapPurchased;
    }
}
