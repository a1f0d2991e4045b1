/*
 * Colours both dividor sprites and shows the big one or the small one according to IsBig.
 */
using UnityEngine;

public class BikeShopScreenElementDividor : MonoBehaviour
{
	public UISprite BigDividor;

	public UISprite SmallDividor;

	public void Init(Color color, bool IsBig)
	{
		SmallDividor.color = color;
		BigDividor.color = color;
		BigDividor.gameObject.SetActive(IsBig);
		SmallDividor.gameObject.SetActive(!IsBig);
	}
}
