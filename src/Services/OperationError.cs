using System.Security.Cryptography;
using zenmetor.Telbeto;
using Result 		= zenmetor.Telbeto.Result;

namespace Services
{
	//This is the error packet description
	public class OperationError
	{
		//Code of failed operation
		public OperationCode	oppCode;

		//Code of failed phase of failed operation
		public OperationFailCode	failCode;

		//Server-sent error code
		public OperationErrorCode		errCode;
		public ErrorType 		telbetoErrCode = ErrorType.NON_UNIQUE;

		public string errCodeStringed;

		public string	message;
		public string	printout;
		public string	source;

		//If we exceeded number of retries we set this to false
		//This way we preserve user from spamming server with useless requests.
		//If opp was designed to change server's state, user will be locked up.
		//Spam here would include actions like re-buying stuff or re-sending donation etc.
		public bool		canBeRetried = true;

		public string GetErrorPath()
		{
			// A server error code wins; otherwise the telbeto code is used, cast into the same
			// numbering, else zero.
			int errCodeDigital = (int) (errCode != OperationErrorCode.NO_ERROR ? errCode : (telbetoErrCode != ErrorType.NON_UNIQUE ? (OperationErrorCode)telbetoErrCode : OperationErrorCode.NO_ERROR));
			// Example: oppCode 3, failCode 5, errCode 12 gives 30000 + 500 + 12 = 30512; failCode
			// and errCode above 99 spill into the higher digits.
			int errPath = (int) failCode * 100 + (int) oppCode * 10000;
			errPath += errCodeDigital;
			string stringedError = "";
			if (!string.IsNullOrEmpty(errCodeStringed))
			{
				// The text code is appended upper-cased, as in "30512TIMEOUT".
				stringedError = errPath + errCodeStringed.ToUpper();
			} 
			else
				stringedError = errPath.ToString();
			return stringedError;
		}

		public string GetPrintoutForUI()
		{
			string result = "\n";
			result += "[FF0000]ISSUE[FFFFFF]\n";
			if (Env.playTime != null)
			{
				result += "[00FF00]SrvTime: [FFFFFF]" + Env.playTime.UtcNow + "\n";
			}
			result += "[00FF00]Code: [FFFFFF]" + GetErrorPath() + "\n";
			result += "[00FF00]OppCode: [FFFFFF]" + oppCode.ToString() + "\n";
			result += "[00FF00]FailCode: [FFFFFF]" + failCode.ToString() + "\n";
			if (errCode != OperationErrorCode.NO_ERROR)
				result += "[00FF00]ErrCode: [FFFFFF]" + errCode.ToString() + "\n";
			if (telbetoErrCode != ErrorType.NON_UNIQUE)
				result += "[00FF00]TelbetoErrCode: [FFFFFF]" + telbetoErrCode.ToString() + "\n";
			
			// Source is left out for purchases.
			if (oppCode != OperationCode.IAPPurchase && !string.IsNullOrEmpty(source))
			{
				result 	+= "[00FF00]Source: [FFFFFF]" + source.ToString() + "\n";
			}
			if (!string.IsNullOrEmpty(message))
				result += "[00FF00]Message: [FFFFFF]" + message.ToString() + "\n";

			if (!string.IsNullOrEmpty(printout))
			{
				result += "\n[FF0000]ATTACHED PRINTOUT[FFFFFF]\n" + printout.ToString() + "\n";
			}
			// The base address is masked in both the UI and plain printouts.
			result = result.Replace(Env.ids.baseUrl, "baseUrl//");
			
			return result;
		}

		public string GetPrintout()
		{
			// Plain printout is the UI text with its colour tags removed, so tags added to the UI
			// version must be removed here too.
			return GetPrintoutForUI().Replace("[FF0000]", string.Empty)
						.Replace("[00FF00]", string.Empty)
						.Replace("[FFFFFF]", string.Empty);			
		}
	}
}
