using System;
namespace zenmetor.Telbeto
{
    /// <summary>
    /// This Enum is used to signal Authentication state from the OnAuthenticate event
    /// </summary>
    public enum AuthenticationState {
        /// <summary>
        /// Values are implicit, so a default field reads AUTHENTICATING, not ERROR.
        /// </summary>
        AUTHENTICATING, /// < Authentication is now in session, with a valid session key and token
        ALREADY_AUTHENTICATED, /// < There is already an Authenticating in session, or has an active authentication session
        ERROR, /// < Authentication failed, an error occured
    };
}
