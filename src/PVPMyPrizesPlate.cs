/*
 * Fills one prize plate in one of two layouts: a vehicle plate with power, tier, name and a
 * tickets bar, or a reusable-item plate with name, description and count. Each Init toggles the
 * four panels for its layout, skips any unassigned widget, and gives CarImage its own copy of its
 * material holding the same bike photo texture. The vehicle layout keeps the VehicleState in
 * _vehicle, and the item layout clears it.
 */
using System;
using Zenmetor.Localization;
using Game;
using UnityEngine;

[AnalysisExclude]
public class PVPMyPrizesPlate : MonoBehaviour
{
	public GameObject PowerInfoPanel;
	public GameObject TicketCountPanel;
	public GameObject ItemCountPanel;
	public GameObject ItemUsePanel;

	public UISprite TierNumIcon;
	public UILabel TierNumLabel;	
	public UILabel PowerLabel;
	public TicketsBar TicketsBar;
	public ButtonHelper UseButton;
	public UILabel ItemCountLabel;
	public UILabel CarNameLabel;
	public UITexture CarImage;
	public UILabel DescriptionLabel;

	public void Init(VehicleState vehicle, Color32 ticketsColor, int ticketsNum)
	{
		_vehicle = vehicle;
		
		if(PowerInfoPanel != null)
			PowerInfoPanel.SetActive(true);
		
		if(TicketCountPanel != null)
			TicketCountPanel.SetActive(true);
		
		if(ItemCountPanel != null)
			ItemCountPanel.SetActive(false);

		if(ItemUsePanel) 
			ItemUsePanel.SetActive(false);
		
		const string CarsTexturesPath = "CarModels/Photos/bike_alpha";
		
		if(CarImage!=null)
		{
			// The material is cloned before its texture and brightness are set, so the change
			// stays on this plate's image and does not reach other users of the shared material.
			_tex2D = Resources.Load(CarsTexturesPath) as Texture2D;
			_carImageMaterial = UnityEngine.Object.Instantiate(CarImage.material) as Material;
			CarImage.material = _carImageMaterial;
			_carImageMaterial.SetTexture("_MainTex", _tex2D);
			_carImageMaterial.SetFloat("_BrightValue", 1.0f);
		}
		
		if(TierNumLabel != null)
		{
			TierNumLabel.text = UIUtils.GetTierName(_vehicle.vehicle.tier);
		}
		
		if(CarNameLabel != null)
		{
			CarNameLabel.text = _vehicle.vehicle.name;
		}
		
		if(TierNumIcon != null)
		{
			TierNumIcon.color = UIUtils.GetTierColor(_vehicle.vehicle.tier);
		}

		if(PowerLabel!=null)
		{
			VehicleStats vehicleStats = Env.play.info.GetVehicleStats(vehicle, StatsContext.UI);
			// Custom format "####" prints the rating with no leading zeros or decimal part, so a
			// zero rating prints as an empty string.
			PowerLabel.text = vehicleStats.Rating.ToString("####");
		}

		if(TicketsBar!=null)
			TicketsBar.Init(ticketsColor, ticketsNum);

		if(DescriptionLabel!=null)
		{
			// Builds an RRGGBB hex tag from the ticket color for the label's inline coloring, so
			// (255,128,0) gives "FF8000"; the ticket number in the text is the constant 6, not
			// ticketsNum.
			string ticketsColorStr = ticketsColor.r.ToString("X2")
									+ ticketsColor.g.ToString("X2")
									+ ticketsColor.b.ToString("X2");
			DescriptionLabel.text = string.Format
									(
										Strings.GetParticularString("Prize screen", "Collect [{0}]{1} TICKETS[-] to obtain the bike!"), 
										ticketsColorStr, 
										6
									);
		}


	}

	public void Init(string reusableName, int count, string reusableDescription)
	{
		_vehicle = null;

		if(PowerInfoPanel!=null)
			PowerInfoPanel.SetActive(false);

		if(TicketCountPanel!=null)
			TicketCountPanel.SetActive(false);

		if(ItemCountPanel!=null)
			ItemCountPanel.SetActive(true);

		if(ItemUsePanel)
			ItemUsePanel.SetActive(true);
		
		const string CarsTexturesPath = "CarModels/Photos/bike_alpha";
		
		if(CarImage!=null)
		{
			_tex2D = Resources.Load(CarsTexturesPath) as Texture2D;
			_carImageMaterial = UnityEngine.Object.Instantiate(CarImage.material) as Material;
			CarImage.material = _carImageMaterial;
			_carImageMaterial.SetTexture("_MainTex", _tex2D);
			_carImageMaterial.SetFloat("_BrightValue", 1.0f);
		}

		if(CarNameLabel != null)
		{
			CarNameLabel.text = reusableName;
		}

		if(DescriptionLabel!=null)
		{
			DescriptionLabel.text = reusableDescription;
		}

		if(ItemCountLabel!=null)
			ItemCountLabel.text = (string.Format("x{0}", count));
		
	}
	
	private Material _carImageMaterial;
	private Texture2D _tex2D;
	
	private VehicleState _vehicle;

}
