/*
 * Delegate signatures for PlayHaven content callbacks. Every one takes the request id first, so a
 * handler can match the callback to its request; some also pass a dismiss type, error, reward,
 * purchase or badge string.
 */
namespace PlayHaven
{
    public delegate void SuccessHandler (int requestId);
    public delegate void RequestCompletedHandler (int requestId);
    public delegate void DismissHandler (int requestId, DismissType dismissType);
    public delegate void WillDisplayContentHandler (int requestId);
    public delegate void DidDisplayContentHandler (int requestId);
    public delegate void ErrorHandler (int requestId, Error error);
    public delegate void RewardTriggerHandler (int requestId, Reward reward);
    public delegate void PurchasePresentedTriggerHandler (int requestId, Purchase purchase);
    public delegate void BadgeUpdateHandler (int requestId, string badge);
}
