/*
 * A notification whose id is built from the advice value's string form.
 */
using System;

namespace Game
{
public class AdviceNotification : Notification
{
public Advice advice; 

protected override String GetSpecificId()
{
	return advice.ToString();
}
}
}
