/*
 * Why a connection ended: the client ended it, the server disconnected, or a network error
 * occurred.
 */
namespace zenmetor.Telbeto
{
    public enum DisconnectReason
    {
        ClientInitiated,
        ServerDisconnected,
        NetworkError
    };
}
