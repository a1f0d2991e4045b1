/*
 * Holds references to a prize plate and cancel and drive buttons.
 */
using UnityEngine;

public class VehicleReceivedContent : MonoBehaviour
{
    public PVPMyPrizesPlate PrizePlate;
    public ButtonHelper CancelButton;
    public ButtonHelper DriveButton;
}
