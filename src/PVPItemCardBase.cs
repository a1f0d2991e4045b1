using UnityEngine;

/// <summary>
/// Shared base for the card variants. The width is set per prefab in the inspector, with 200 as the
/// default.
/// </summary>
public class PVPItemCardBase : MonoBehaviour
{
    public float CardWidth = 200;

    public float GetCardWidth()
    {
        return CardWidth;
    }

    /// <summary>
    /// Shows the card as selected or not; each card variant shows it its own way.
    /// </summary>
    public virtual void SetSelected(bool isSelected)
    {
    }
}
