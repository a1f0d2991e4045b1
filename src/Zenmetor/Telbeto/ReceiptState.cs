/*
 * Receipt status values, numbered implicitly in declaration order.
 */
namespace zenmetor.Telbeto
{
    public enum ReceiptState
    {
        RECEIVED,
        SENT,
        DENIED,
        ACCEPTED
    }

}
