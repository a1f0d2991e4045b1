/*
 * Presents each active one-time vehicle offer once while the process runs, tracked by offer id.
 * Accepting installs play exclusions that limit the bike shop to that vehicle, deactivate the
 * top-plate refill and the shop back button, and react to purchase and back presses; the bike shop
 * is then opened. Every exclusion is recorded so that a purchase or a declined offer can remove
 * them all and return to the garage. Analytics events are sent when the offer is recommended,
 * clicked and purchased.
 */
using Analytics;
using Game;
using System.Collections.Generic;
using System;

public static class UIUserOffers
{
    /// <summary>
    /// Exclusions installed for the accepted offer. The list is recreated on each acceptance and
    /// emptied by RemoveAllExclusions.
    /// </summary>
    private static List<Exclusion> _exclusions;

    private static HashSet<string> _treatedOffers = new HashSet<string>();
    
    private static void AddExclusion(Exclusion excl)
    {
        Env.play.exclusions.AddExclusion(excl);
        _exclusions.Add(excl);
    }

    private static void RemoveAllExclusions()
    {
        foreach (Exclusion excl in _exclusions)
            Env.play.exclusions.Remove(excl);
        _exclusions.Clear();
    }

    public static void CheckOffers()
    {
        OfferRef offer = Env.play.info.GetActiveOneTimeOffer();
        if (offer == null)
            return;

        // The offer is marked before the box is shown, so dismissing the box does not show this
        // offer again.
        if (_treatedOffers.Contains(offer.id))
            return;

        _treatedOffers.Add(offer.id);

        // This is a direct cast, so an offer item that is not a VehicleRef throws
        // InvalidCastException.
        VehicleRef vehRef = (VehicleRef)offer.item;

        EconomyContext ec = new EconomyContext();
        ec.item = offer.item;
        ec.itemCategory = offer.item.GetItemCategory();
        Env.kontagent.ECO__ITEM_RECOMMEND(ec);

        UIMessages.CreateOneTimeOfferMessageBox(vehRef, false,
            delegate
            {
                // RemoveAllExclusions removes only what is recorded in this list, leaving other
                // play exclusions untouched.
                _exclusions = new List<Exclusion>();

                Env.kontagent.ECO__ITEM_RECOMMEND_CLICKED(ec);

                AddExclusion(new UI_OverrideBikesStore() { bikesStore = new List<VehicleRef> { vehRef } });
                AddExclusion(new UI_OverrideUIElementState() { element = UIElement.TOPPLATE_REFILL, state = UIElementState.Inactive });
                AddExclusion(new UI_OverrideUIElementState() { element = UIElement.BIKESHOP_BACK_BTN, state = UIElementState.Inactive });
                AddExclusion(new Game_BikePurchasedHandler()
                {
                    onBikePurchased = delegate
                    {
                        Env.kontagent.ECO__ITEM_RECOMMEND_PURCHASED(ec);

                        RemoveAllExclusions();

                        GUIManager.Instance.GarageScreen.Show();
                    }
                });
                // A back press opens the offer box again with the flag set to true. Its first
                // callback does nothing. Its second removes the exclusions, returns to the garage
                // and denies the offer.
                AddExclusion(new UI_ExtendUIElementHandler()
                {
                    element = UIElement.BIKESHOP_BACK_BTN,
                    onPressed = delegate
                    {
                        UIMessages.CreateOneTimeOfferMessageBox(vehRef, true,
                            delegate
                            {
                            },
                            delegate
                            {
                                RemoveAllExclusions();
                                GUIManager.Instance.GarageScreen.Show();

                                Env.play.DenyOneTimeOffer(offer);
                            });
                    }
                });

                GUIManager.Instance.BikeShopScreen.Show();
            }, null);
    }
}
