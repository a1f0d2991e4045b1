/*
 * Enums for dismissal kinds and purchase outcomes, plus a dismiss callback that carries no request
 * id or dismiss type.
 */
namespace PlayHaven
{
    public enum DismissType
    {
        Unknown,
        PHPublisherContentUnitTriggeredDismiss,
        PHPublisherNativeCloseButtonTriggeredDismiss,
        PHPublisherApplicationBackgroundTriggeredDismiss,
        PHPublisherNoContentTriggeredDismiss
    }
    
    public enum PurchaseResolution
    {
        Buy,
        Cancel,
        Error
    }

    public delegate void SimpleDismissHandler ();
}
