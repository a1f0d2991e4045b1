/*
 * Holds the buttons, button labels, caption and text of a yes/no dialog.
 */
using UnityEngine;


public class YesNoContent : MonoBehaviour
{
    public ButtonHelper ButtonYes;
    public ButtonHelper ButtonNo;
    public UILabel ButtonYesText;
    public UILabel ButtonNoText;

    public UILabel LabelCaption;
    public UILabel LabelText;
}
