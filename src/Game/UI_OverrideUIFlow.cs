/*
 * Exclusion subtype carrying from and to UIScreens and a string param.
 */
using System.Linq;

namespace Game
{
public class UI_OverrideUIFlow : Exclusion
{
    public UIScreen from;
	public UIScreen to;
	public string param;
}

}
