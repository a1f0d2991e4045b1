/*
 * Copies this component's enabled state onto the assigned UICamera and Camera during play,
 * skipping either one left unassigned.
 */
using UnityEngine;

public class AutoEnabler : MonoBehaviour
{
	public UICamera uiCam;
	public Camera Cam;
	private void SetEnabled(bool isEnabled)
	{
		if(null != uiCam)
		{
			uiCam.enabled = isEnabled;
		}
		if(null != Cam)
		{
			Cam.enabled = isEnabled;
		}
	}

	void OnDisable()
	{
		if (!Application.isPlaying) return;
		SetEnabled(false);
	}

	void OnEnable()
	{
		if (!Application.isPlaying) return;
		SetEnabled(true);
	}
}
