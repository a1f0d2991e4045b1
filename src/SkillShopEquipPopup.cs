using UnityEngine;

/// <summary>
/// Equip popup of the skill shop. The screen equips through its own slot buttons and only makes
/// sure the popup is closed when it opens.
/// </summary>
public class SkillShopEquipPopup : MonoBehaviour
{
    public void Hide()
    {
        if (gameObject.activeSelf)
            gameObject.SetActive(false);
    }
}
