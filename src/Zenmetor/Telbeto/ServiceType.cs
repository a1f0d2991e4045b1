namespace zenmetor.Telbeto
{
    /// <summary>
    /// The types of services provided by Telbeto.
    /// </summary>
    public enum ServiceType
    {
        /// <summary>
        /// UNKNOWN is last at 10, so a default field reads BUS_SERVER, not UNKNOWN.
        /// </summary>
        BUS_SERVER,
        EDGE_SERVER,
        CHAT_SERVICE,
        MAIL_SERVICE,
        GROUP_SERVICE,
        PLAYER_SERVICE,
        PLAYER_SERVICE_RDBMS,
        LEADERBOARD_SERVICE,
        METRICS_SERVICE,
        STORE_SERVICE,
        UNKNOWN
    }
}
