/*
 * Holds an OK button and a text label for other code to use.
 */
using UnityEngine;

public class Day1PrizeContent : MonoBehaviour
{
	public ButtonHelper ButtonOK;
	public UILabel Text;
}
