/*
 * Exclusion subtype carrying a consumableId string, null until set.
 */
namespace Game
{
public class UI_EmphasizePvpConsumable : Exclusion
{
	public string consumableId;
}

}
