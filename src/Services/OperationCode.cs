namespace Services
{
    /// <summary>
    /// Codes are explicit and grouped in tens by area, leaving gaps for new codes. Keep existing
    /// numbers fixed when adding.
    /// </summary>
    public enum OperationCode
    {
        DCPUpdate = 10,
        TelbeToInit = 11,
        StatusCheck = 12,
        ServerRequest = 20,
        IAPPurchase = 30,
        TelbeToAuthenticate = 40,
        TelbeToCGSMessage = 41,
        TelbeToLBPlayerEntry = 42,
        TelbeToLBEntriesByRankRange = 43,
    }
    
    // Return code of a successful operation
	public enum OperationErrorCode {
		/// <summary>
		/// Zero is the only member, so any other integer is not named by this enum.
		/// </summary>
		NO_ERROR = 0
	}

	/// <summary>
	/// Specifies the cause of failure for an operation.
	/// </summary>
	public enum OperationFailCode
	{
        // Transport failures
        OperationTimeout = 10,      			   // Operation has timed out

        // Authentication failures
		AuthenticationFail = 20,     			   // Authentication failed
        /// <summary>
        /// Failure codes follow the same tens grouping as the section notes, for example 20s
        /// authentication and 30s server.
        /// </summary>
        AuthenticationTimeout = 21,  			   // Authentication timed out

        // Server failures
        ServerResponseTimeout = 30, 			   // Server did not respond within expected timeframe
        ServerResponsedFail = 31,   			   // Server responded with a failure
        ServerChangedVersion = 32,  			   // Backend versions are not current with the client versions
        ServerExchangeLost = 33,    			   // Operation was going to be retried, but the exchange was lost
        /// <summary>
        /// The 30s run 30 to 35, so the next server failure would take 36.
        /// </summary>
        ServerMaintenance = 34,
        ServerThrottle = 35,         			   // Server throttle is being applied
        
        // Telbeto failures
        TelbetoMessageError = 40, 
        TelbetoException = 41,

        // IAP failures
        IAPProductsValidationFail = 50,
        IAPTransactionFail = 51,
        IAPPurchaseValidationFail = 52,
        IAPPurchaseValidationReject = 53,
		
		// DCP failures
		DCPFailed = 60,
		DCPClientObsolete = 61,	//Fail_Upgrade_Required
		DCPClientDeprecated = 62, //Fail_Upgrade_Recommended
		/// <summary>
		/// The DCP block ends at 63, and 60 is the general DCP failure.
		/// </summary>
		DCPConfigsFailed = 63
	}
}
