using UnityEngine;

/// <summary>
/// Base of the track's trigger objects: something entering the object's trigger collider fires
/// DoTrigger, leaving it fires UnTrigger; other objects may fire them directly.
/// </summary>
public abstract class AbstractTrigger : MonoBehaviour
{
	public abstract void DoTrigger();

	public abstract void UnTrigger();

	void OnTriggerEnter(Collider other)
	{
		DoTrigger();
	}

	void OnTriggerExit(Collider other)
	{
		UnTrigger();
	}
}
