/*
 * Exclusion subtype carrying an entry UIScreen and a string param.
 */
namespace Game
{
public class UI_OverrideUIEntryPoint : Exclusion
{
	public UIScreen entryPoint;
	public string param;
}

}
