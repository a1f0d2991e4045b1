/*
 * Receipt validation outcomes: IS_VALID is 0, and the six other members name failure causes.
 */
namespace zenmetor.Telbeto
{
    public enum ValidateIapReceiptResult
    {
        IS_VALID,
        NOT_VALID,
        DECODE_FAILED,
        BAD_BID,
        RETRIEVED_BID_MISMATCH,
        VERIFY_EXCEPTION,
        RETRIEVED_PLAYER_MISMATCH
    }
}
