/*
 * Fills a confirmation dialog's text and wires its two buttons so each closes the owning message
 * box before running its own callback.
 */
using System;
using UnityEngine;

//Need To Upgrade Tricks Notification
public class NeedToUpgradeTricksContent : MonoBehaviour
{
    public UILabel TextLabel;
    public ButtonHelper ButtonCancel;
    public ButtonHelper ButtonOk;

    public void Init(string Text, Action OnOk, Action OnCancel, MessageBox ownMBox)
    {
        TextLabel.text = Text;

        ButtonOk.SetOnClickDelegate(() =>
        {
            ownMBox.Close();
            OnOk();
        });
        ButtonCancel.SetOnClickDelegate(() =>
            {
                ownMBox.Close();
                OnCancel();
            });
    }
}
