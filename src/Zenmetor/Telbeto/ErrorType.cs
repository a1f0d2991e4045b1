/*
 * Error codes grouped loosely by area: duplicate transactions, request and session validation,
 * player accounts and credentials, groups, mail and chat, leaderboards, receipts and IAP, files,
 * and client-side conditions such as timeout, cancellation and send failure. The members have no
 * explicit values, so each integer follows declaration order. DUPLICATE_TRANSACTION is 0, and
 * NO_ERROR comes last with the highest value. Inserting a member shifts every number after it.
 */
namespace zenmetor.Telbeto
{
    public enum ErrorType
    {
        DUPLICATE_TRANSACTION,
        DUPLICATE_TRANSACTION_FAILURE,
        DUPLICATE_TRANSACTION_SUCCESS,
        DUPLICATE_TRANSACTION_WAITING,
        UNKNOWN_ERROR,
        CANNOT_PROCESS_REQUEST,
        INVALID_REQUEST_MESSAGE,
        INVALID_GAMEID,
        INVALID_PLAYERID,
        INVALID_REQUEST_DEPRECATED,
        INVALID_REQUEST_PARAMETERS,
        INVALID_SESSION,
        SESSION_EXPIRED,
        USER_NOT_FOUND,
        PLAYER_ALREADY_EXISTS,
        PLAYER_NOT_FOUND,
        ACCOUNT_NAME_TAKEN,
        AUTHENTICATION_FAILURE,
        CREDENTIAL_NOT_FOUND,
        UNSUPPORTED_ACCOUNT_TYPE,
        CREATE_PLAYER_ERROR,
        RETIRE_PLAYER_ERROR,
        INVALID_MATCH_MAKER_NAME,
        CREDENTIAL_ALREADY_ATTACHED_TO_SAME_PLAYER,
        CREDENTIAL_ATTACHED_TO_DIFFERENT_PLAYER,
        RESOLVE_CONFLICT_ERROR,
        FACEBOOK_CREDENTIAL_VALIDATION_ERROR,
        CURRENT_NICKNAME_INVALID,
        PLAYER_ATTACHED_TO_DIFFERENT_CREDENTIAL,
        INVALID_EMAIL,
        INVALID_PASSWORD,
        LOCK_EXISTS,
        GROUP_ALREADY_EXISTS,
        GROUP_DOES_NOT_EXIST,
        UNKNOWN_MAIL_RECEIPENT,
        INVALID_MAIL_ID,
        UNKNOWN_CHAT_RECEIPENT,
        PLAYER_MUTED,
        PLAYER_NOT_JOINED_ROOM,
        LEADERBOARD_SERVER_DOWN,
        LEADERBOARD_NO_DATA,
        ALREADY_CONSUMED,
        RECEIPT_NOT_FOUND,
        BAD_PLAYER_ID,
        UNKNOWN_PRODUCT,
        /// <summary>
        /// NOT_VALID through RETRIEVED_PLAYER_MISMATCH share names with ValidateIapReceiptResult
        /// members but have different integers there, so a cast between the two enums does not map
        /// matching names.
        /// </summary>
        NOT_VALID,
        DECODE_FAILED,
        BAD_BID,
        RETRIEVED_BID_MISMATCH,
        VERIFY_EXCEPTION,
        RETRIEVED_PLAYER_MISMATCH,
        INVALID_IAP_RECEIPT_VERIFICATION_URL ,
        IAP_INVALID,
        IAP_GAME_MISMATCH,
        IAP_PLAYER_MISMATCH,
        IAP_DOES_NOT_EXIST,
        IAP_ALREADY_CONSUMED ,
        IAP_CONSUME_FAILED ,
        IAP_PARSE_FAILED ,
        FILE_EXISTS,
        NON_UNIQUE,
        FILE_TRANSFER_ERROR ,
        FILE_NOT_FOUND,
        QUEUE_FULL ,
        ITEMS_NOT_AVAILABLE ,
        URBAN_AIRSHIP_KEY_OR_SECRET_NOT_AVAILABLE ,
        INVALID_PARAMETERS ,
        TIMEOUT ,
        CANCELLED ,
        NOT_CONNECTED ,
        EXCEPTION ,
        SEND_ERROR ,
        NO_ERROR
    }
}
