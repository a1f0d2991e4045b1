/*
 * Offer plate that advertises one store vehicle, chosen by UltimateBikeId. Start hooks the plate's
 * button and looks the vehicle up in the store to set the icon. The plate is enabled only when PVP
 * is not locked by rules, the vehicle was found, and its purchase state is Available. Clicking
 * while shown and enabled opens the bike shop with this vehicle.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

public class UltimateBike_InGarage : OfferPlate
{
    public string UltimateBikeId;
    public UISprite UltimateBikeIcon;

    private VehicleRef _vehicle;

    private void Start()
    {
        this.gameObject.GetComponent<ButtonHelper>().SetOnClickDelegate(OnAction);

        List<VehicleRef> vehicles = Env.play.info.GetAllVehiclesInStore();
        for (int i = 0; i < vehicles.Count; ++i)
        {
            if (vehicles[i].id == UltimateBikeId)
            {
                _vehicle = vehicles[i];
                break;
            }
        }
        
        // If no store vehicle matches, _vehicle stays null, the icon is left as it was, and
        // IsEnabled returns false.
        if (null != _vehicle)
        {
            UltimateBikeIcon.spriteName = _vehicle.icon;
        }
    }

    private void OnAction()
    {
        // Clicks while the plate is hidden or sliding out are ignored.
        if (_showState != ShowState.Show)
            return;

        if (!IsEnabled())
            return;

        (GUIManager.Instance.BikeShopScreen as BikeShopScreen).VehicleForSelect = _vehicle;
        // VehicleForSelect is set just before Show, so the shop receives this vehicle as it opens.
        GUIManager.Instance.BikeShopScreen.Show();
    }

    public override bool IsEnabled()
    {
        if (Env.play.info.IsPVPLockedByRules())
            return false;

        if (null == _vehicle)
            return false;

        if (Env.play.info.GetVehiclePurchaseState(_vehicle) != PurchaseState.Available)
            return false;

        return true;
    }

    protected override void Update()
    {
        base.Update();
    }
}
