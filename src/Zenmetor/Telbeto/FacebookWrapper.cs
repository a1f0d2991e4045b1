/*
 * A login status enum and a Facebook contract. Login reports success through a bool callback, and
 * the contract exposes auth, id, name and status.
 */
using System;
using UnityEngine;

namespace zenmetor.Telbeto
{
	public enum FacebookStatus
	{
		ERROR,
		NOT_STARTED,
		LOGGING_IN,
		COMPLETE
	}
	
	public interface FacebookWrapper
	{
		void Login(System.Action<bool> onFacebookLoggedIn);
		void Logout();
		
		string auth { get; }
		string id { get; }
		string name { get; }
		FacebookStatus status { get; }
	}
}
