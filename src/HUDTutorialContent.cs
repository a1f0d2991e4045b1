/*
 * Shows a tutorial hint in one of five preset plates, picked by an enum value. ShowHint first
 * hides every plate. For most elements it then fills the picked plate's label, may hook its OK
 * button, and activates the plate and this object; Hide deactivates this object. The restart
 * message follows another path: a clone of its plate is placed in a new message box, which is
 * pushed on top of the message stack.
 */
using System;
using UnityEngine;

public class HUDTutorialContent : MonoBehaviour
{
    public enum HUDElement
    {
        None = 0,
        TrickGate,
        TrickButton,
        StartLamps,
        SimpleMessage,
        RestartMessage
    }

    public GameObject TrickGatePlate;
    public GameObject TrickButtonPlate;
    public GameObject StartLampsPlate;
    public GameObject SimpleMessagePlate;
    public GameObject RestartMessagePlate;

    public void ShowHint(string hint, HUDElement element)
    {
        ShowHint(hint, element, null);
    }

    public void ShowHint(string hint, HUDElement element, Action OnClickAction)
    {
        this.TrickGatePlate.gameObject.SetActive(false);
        this.TrickButtonPlate.gameObject.SetActive(false);
        this.StartLampsPlate.gameObject.SetActive(false);
        this.SimpleMessagePlate.gameObject.SetActive(false);
        this.RestartMessagePlate.gameObject.SetActive(false);
        
        GameObject target = null;
        switch (element)
        {
            case HUDElement.TrickGate: target = this.TrickGatePlate; break;
            case HUDElement.TrickButton: target = this.TrickButtonPlate; break;
            case HUDElement.StartLamps: target = this.StartLampsPlate; break;
            case HUDElement.SimpleMessage: target = this.SimpleMessagePlate; break;
            case HUDElement.RestartMessage: target = this.RestartMessagePlate; break;
        }

        if (element == HUDElement.RestartMessage)
        {
            // The box has empty title and text, no background and no close button, so the clone's
            // OK button is its way to close.
            MessageBox mBox = MessageBox.Create(string.Empty, string.Empty);
            mBox.RemoveBackground();
            mBox.CloseButtonEnable = false;

            // Showing a clone leaves the original plate inside this panel hidden. The clone is
            // moved to the box's layer so it is drawn with the box.
            GameObject hudMessage = Instantiate(RestartMessagePlate) as GameObject;

            UIUtils.ChangeObjectsIerarchyLayer(hudMessage, mBox.gameObject.layer);

            hudMessage.SetActive(true);

            hudMessage.transform.FindChild("Panel/Label").gameObject.GetComponent<UILabel>().text = hint;
            Transform buttonOkRT = hudMessage.transform.FindChild("Panel/ButtonOk");
            if (null != buttonOkRT)
            {
                // OK closes the box first, then runs the optional callback.
                buttonOkRT.GetComponent<ButtonHelper>().SetOnClickDelegate(
                    delegate()
                    {
                        mBox.Close();
                        if (null != OnClickAction)
                        {
                            OnClickAction();
                        }
                    });
            }

            mBox.AddGameObject(hudMessage);

            UIMessages.AddMessageBoxOnTopOfStack(mBox);
        }
        else
        {
            // Each plate needs a child at Panel/Label; Panel/ButtonOk is optional.
            target.transform.FindChild("Panel/Label").gameObject.GetComponent<UILabel>().text = hint;
            Transform buttonOkRT = target.transform.FindChild("Panel/ButtonOk");
            // Without a callback, the button keeps whatever click delegate it already had.
            if (null != buttonOkRT && null != OnClickAction)
            {
                buttonOkRT.GetComponent<ButtonHelper>().SetOnClickDelegate(OnClickAction);
            }

            target.SetActive(true);
            base.gameObject.SetActive(true); 
        }

    }

    public void Hide()
    {
        base.gameObject.SetActive(false);
    }
}
