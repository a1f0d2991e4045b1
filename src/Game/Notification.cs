/*
 * GetId joins the runtime type name with the subclass part, as in Name(specific).
 */
using System;

namespace Game
{
public abstract class Notification
{
protected abstract String GetSpecificId();

public String GetId()
{
	return this.GetType().Name + "(" + GetSpecificId() + ")";
}
}
}
