/*
 * Category picker for customization. Each of five buttons configures the shared
 * CustomizationCategoryScreen with a type and slot, then shows it. The picker itself displays the
 * selected vehicle's total customization bonus.
 */
using UnityEngine;
using Game;
using Zenmetor.Localization;

public class CustomizationScreen : GUIScreen
{

    public ButtonHelper ButtonBike;
    public ButtonHelper ButtonHelmet;
    public ButtonHelper ButtonJersey;
    public ButtonHelper ButtonPants;
	public ButtonHelper ButtonKits;
    public UILabel TotalBonusLabel;
    private GameObject FirstBikeItem;
    private GameObject FirstHelmetItem;
    private GameObject FirstJerseyItem;
    private GameObject FirstPantsItem;
	private GameObject FirstKitsItem;


    protected override void OnAwake()
    {
        // Back leads to the garage. The click handlers are added once here rather than on every
        // show, so each click runs its handler once.
        DefBackwardScreen = GUIManager.Instance.GarageScreen;
        ButtonBike.AddOnClickDelegate(OnButtonBikeClick);
        ButtonHelmet.AddOnClickDelegate(OnButtonHelmetClick);
        ButtonJersey.AddOnClickDelegate(OnButtonJerseyClick);
        ButtonPants.AddOnClickDelegate(OnButtonPantsClick);
        ButtonKits.AddOnClickDelegate(OnButtonKitsClick);
    }


    protected override void BeforeFirstShow()
    {
        
    }

    protected override void OnShow()
    {
        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Shadow);
        UIManager.GUIManager.Background3D.LoadPlayerBikeModel();
        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.Garage);
        // Free camera mode is set here and again in OnHide. Returning from a category screen
        // therefore always lands back in free mode.
        UIManager.GUIManager.Background3D.SetFreeMode();

        
        // Recomputed on every show, so purchases or fits made in a category screen show up on
        // return.
        TotalBonusLabel.text =
            Env.play.info.GetTotalCustomizationBonus(Env.play.info.GetSelectedVehicle(), null).ToString();
    }


    protected override void OnHide()
    {
        UIManager.GUIManager.Background3D.SetFreeMode();
    }

    /// <summary>
    /// SetCategory must come before Show, because the category screen's OnShow reads the stored
    /// type and slot.
    /// </summary>
    private void OnButtonBikeClick()
    {
        CustomizationCategoryScreen ccs = GUIManager.Instance.CustomizationCategoryScreen as CustomizationCategoryScreen;
        ccs.SetCategory(CustomizationType.Item,  CustomizationSlot.Bike);
        ccs.Show();
    }

    private void OnButtonHelmetClick()
    {
        CustomizationCategoryScreen ccs = GUIManager.Instance.CustomizationCategoryScreen as CustomizationCategoryScreen;
        ccs.SetCategory(CustomizationType.Item, CustomizationSlot.Helmet);
        ccs.Show();
    }

    private void OnButtonJerseyClick()
    {
        CustomizationCategoryScreen ccs = GUIManager.Instance.CustomizationCategoryScreen as CustomizationCategoryScreen;
        ccs.SetCategory(CustomizationType.Item, CustomizationSlot.Jersey);
        ccs.Show();
    }

    private void OnButtonPantsClick()
    {
        CustomizationCategoryScreen ccs = GUIManager.Instance.CustomizationCategoryScreen as CustomizationCategoryScreen;
        ccs.SetCategory(CustomizationType.Item, CustomizationSlot.Pants);
        ccs.Show();
    }
   
	 /// <summary>
	 /// For kits, the slot argument only fills the signature; the category screen does not read it
	 /// when the type is Kit.
	 /// </summary>
	 private void OnButtonKitsClick()
    {
        CustomizationCategoryScreen ccs = GUIManager.Instance.CustomizationCategoryScreen as CustomizationCategoryScreen;
        ccs.SetCategory(CustomizationType.Kit, CustomizationSlot.Helmet);
        ccs.Show();
    }

   
}
