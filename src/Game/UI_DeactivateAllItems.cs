/*
 * Exclusion subtype with a list of UIElements; the constructor passes its params array to
 * exceptions.AddArray.
 */
using System.Collections.Generic;

namespace Game
{
public class UI_DeactivateAllItems : Exclusion
{
    public List<UIElement> exceptions = new List<UIElement>();

    public UI_DeactivateAllItems(params UIElement[] exeptElements)
    {
        exceptions.AddArray(exeptElements);
    }
}

}
