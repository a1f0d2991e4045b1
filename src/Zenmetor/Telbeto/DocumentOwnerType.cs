using System;

namespace zenmetor.Telbeto
{
	
	/// <summary>
	/// Document Owner Type
	/// </summary>
	public enum DocumentOwnerType
	{
        /// \ brief Player Type
        PLAYER, 
		
        /// \ brief Game Type
        GAME,
		
        /// \ brief Group Type
        GROUP, 
        
        /// \ brief Administrator Type
		ADMINISTRATOR
    }
}
