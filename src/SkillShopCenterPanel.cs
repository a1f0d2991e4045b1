using Game;
using UnityEngine;

/// <summary>
/// Middle panel of the skill shop: the selected trick's icon, name, description and rank pips,
/// and whether it can be equipped. EquipObject (the screen's Equip button) shows for an owned
/// trick that is not in a slot yet, EquippedObject for a trick already in a slot. Rank and equip
/// state are reread every frame, so learning or equipping the trick updates the panel.
/// </summary>
public class SkillShopCenterPanel : MonoBehaviour
{
    public UISprite TrickIcon;
    public UILabel TrickNameLabel;
    public UILabel TrickDescriptionLabel;
    public TrickSkillLevelbar LevelBar;

    public GameObject EquipObject;
    public GameObject EquippedObject;

    private TrickRef _trick;

    public void Init(TrickRef trick)
    {
        _trick = trick;

        TrickIcon.spriteName = trick.icon;
        TrickNameLabel.text = trick.name;
        TrickDescriptionLabel.text = trick.description;

        Update();
    }

    void Update()
    {
        if (null == _trick)
            return;

        int rank = Env.play.info.GetTrickRank(_trick);
        if (null != LevelBar)
        {
            LevelBar.gameObject.SetActive(rank > 0);
            LevelBar.Level = rank;
        }

        bool owned = rank > 0;
        bool equipped = owned && Env.play.info.GetEquippedTricks().Contains(_trick);
        bool canEquip = owned && !equipped && Env.play.info.IsTrickEquipable(_trick);

        SetActive(EquipObject, canEquip);
        SetActive(EquippedObject, equipped);
    }

    private static void SetActive(GameObject go, bool active)
    {
        if (null != go && go.activeSelf != active)
            go.SetActive(active);
    }
}
