using System;
using UnityEngine;

/// <summary>
/// Box telling the player the selected bike can't race the chosen event: Ok leads to a bike that
/// can, Cancel just closes.
/// </summary>
public class InvalideVehicleContent : MonoBehaviour
{
    public UILabel TextLabel;
    public ButtonHelper ButtonCancel;
    public ButtonHelper ButtonOk;

    /// <summary>
    /// Each button closes the box before its callback, so the callback may open another screen or
    /// box; a null callback only closes.
    /// </summary>
    public void Init(string Text, Action OnOk, Action OnCancel, MessageBox ownMBox)
    {
        TextLabel.text = Text;

        ButtonOk.SetOnClickDelegate(() =>
        {
            ownMBox.Close();
            if (null != OnOk)
                OnOk();
        });
        ButtonCancel.SetOnClickDelegate(() =>
        {
            ownMBox.Close();
            if (null != OnCancel)
                OnCancel();
        });
    }
}
