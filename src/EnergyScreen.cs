/*
 * Energy screen for the two energy types. Shown as a full screen, it holds both plates with no
 * required count and no callback. RefillEnergy instead puts a single PVP or PVE plate in a message
 * box, with a required count and a callback that the plate runs once energy reaches that count.
 */
using UnityEngine;
using Game;

public class EnergyScreen : GUIScreen
{
    public Transform OffsetPVE;
    public GameObject PrefabPVE;
    EnergyScreenPVE PVEPlate;

    public Transform OffsetPVP;
    public GameObject PrefabPVP;
    EnergyScreenPVP PVPPlate;

    protected override void OnAwake()
    {
        // There is no default screen to go back to.
        DefBackwardScreen = null;
        PVEPlate = UIUtils.InstantiatePrefab(PrefabPVE, OffsetPVE).gameObject.GetComponent<EnergyScreenPVE>();
        // A zero count and no callback mean the embedded plates hide their not-enough label and
        // never close anything on their own.
        PVEPlate.NeededCount = 0;
        PVEPlate.OnEnoughAction = null;

        PVPPlate = UIUtils.InstantiatePrefab(PrefabPVP, OffsetPVP).gameObject.GetComponent<EnergyScreenPVP>();
        PVPPlate.NeededCount = 0;
        PVPPlate.OnEnoughAction = null;
    }
    
    protected override void BeforeFirstShow()
    {
    }

    protected override void OnShow()
    {
        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);
        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Plaid);
    }

    protected override void OnHide()
    {
    }

    protected override void OnAfterUpdate()
    {
    }

    /// <summary>
    /// needPVP chooses which plate to load from Resources into a new message box; each kind gets
    /// its own box size and offset. OwnMBox lets the plate close its box when energy suffices or
    /// when race is pressed outside the GUI. The box is then pushed onto the top of the message
    /// stack.
    /// </summary>
    public static void RefillEnergy(bool needPVP, int needCount, System.Action OnEnoughAction)
    {
        if (needPVP)
        {
            MessageBox mbox = MessageBox.Create("", "", 1330.0f, 576.0f);
            
            EnergyScreenPVP PVPPlate = mbox.AddPrefabFromResources("Prefabs/Screens/EnergyScreen/EnergyScreenPVP").gameObject.GetComponent<EnergyScreenPVP>();
	        // Moves the loaded plate onto the box's layer so that it renders with the box.
	        UIUtils.ChangeObjectsIerarchyLayer(PVPPlate.gameObject, mbox.gameObject.layer);

            PVPPlate.NeededCount = needCount;
            PVPPlate.OnEnoughAction = OnEnoughAction;
            PVPPlate.OwnMBox = mbox;

            PVPPlate.transform.localPosition = new Vector3(0.0f, -139.0f, -33.0f);

            UIMessages.AddMessageBoxOnTopOfStack(mbox);
        }
        else
        {
            MessageBox mbox = MessageBox.Create("", "", 1330.0f, 590.0f);
            
            EnergyScreenPVE PVEPlate = mbox.AddPrefabFromResources("Prefabs/Screens/EnergyScreen/EnergyScreenPVE").gameObject.GetComponent<EnergyScreenPVE>();
	        UIUtils.ChangeObjectsIerarchyLayer(PVEPlate.gameObject, mbox.gameObject.layer);

            PVEPlate.NeededCount = needCount;
            PVEPlate.OnEnoughAction = OnEnoughAction;
            PVEPlate.OwnMBox = mbox;

            PVEPlate.transform.localPosition = new Vector3(0.0f, -38.0f, -0.0f);

            UIMessages.AddMessageBoxOnTopOfStack(mbox);
        }
    }
}
