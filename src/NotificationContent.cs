/*
 * Holds references to a notification's caption, text and two labelled buttons.
 */
using UnityEngine;

//General Notification
public class NotificationContent : MonoBehaviour
{
    public UILabel Caption;
    public UILabel Text;

    public ButtonHelper Button1;
    public UILabel Button1Text;

    public ButtonHelper Button2;
    public UILabel Button2Text;
}
