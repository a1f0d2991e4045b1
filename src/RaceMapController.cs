using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The race map's world view (GUIManager.RaceMap): the event group markers over the map, faded in
/// and out against the city view (RaceTypePanelController). A marker tapped without dragging
/// becomes the selected one and opens its group on the race map screen.
/// </summary>
public class RaceMapController : MonoBehaviour
{
	public Transform EventsParentTransform;
	public UIPanel OwnPanel;

	/// <summary>
	/// Fade speed, in visibility per second.
	/// </summary>
	public static float SWITCHSPEED = 0.7f;

	/// <summary>
	/// Set by the screen when the map should move to the selected marker on its next show.
	/// </summary>
	public bool NeedMoveMapToPoint { get; set; }

	private enum OwnState { Hide, HideToShow, Show, ShowToHide }

	private OwnState _ownState = OwnState.Hide;
	private float _visibleStep;
	private readonly List<RaceMapGameEvent> _events = new List<RaceMapGameEvent>();
	private RaceMapGameEvent _selected;
	private bool _dragged;
	private bool _inited;

	/// <summary>
	/// 0 when the map is hidden, 1 when fully shown.
	/// </summary>
	public float GetVisibleWeight()
	{
		return gameObject.activeSelf ? _visibleStep : 0f;
	}

	/// <summary>
	/// Time the map takes to fade out, which a view fading in afterwards waits for.
	/// </summary>
	public float GetRecomendedSlowTime()
	{
		return gameObject.activeSelf && _ownState != OwnState.Hide ? _visibleStep : 0f;
	}

	public void ShowSlowly()
	{
		Init();
		foreach (RaceMapGameEvent marker in _events)
		{
			Game.StaticEventGroupRef group = FindGroup(marker);
			if (null != group)
				marker.Init(group);
		}
		gameObject.SetActive(true);
		_ownState = OwnState.HideToShow;
		if (NeedMoveMapToPoint)
		{
			NeedMoveMapToPoint = false;
			MoveToSelected();
		}
	}

	public void HideSlowly()
	{
		_ownState = gameObject.activeSelf ? OwnState.ShowToHide : OwnState.Hide;
	}

	public void Hide()
	{
		_ownState = OwnState.Hide;
		SetVisibleStep(0f);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Acts as if the selected marker (else the first one) had been tapped.
	/// </summary>
	public void EmulateClickToSelected()
	{
		Init();
		RaceMapGameEvent target = null != _selected ? _selected : (_events.Count > 0 ? _events[0] : null);
		if (null != target)
			Select(target);
	}

	private void Init()
	{
		if (_inited || null == EventsParentTransform)
			return;
		_inited = true;
		foreach (RaceMapGameEvent evt in EventsParentTransform.gameObject.GetComponentsInChildren<RaceMapGameEvent>(true))
		{
			RaceMapGameEvent marker = evt;
			_events.Add(marker);
			marker.OnPressEvent += (go, pressed) => OnMarkerPress(marker, pressed);
			marker.OnDragEvent += (go, delta) => _dragged = true;
		}
	}

	/// <summary>
	/// The group whose marker this is: the marker is named "event_" plus the group's mapPositionId,
	/// compared case-insensitively, as the city view names its chain markers.
	/// </summary>
	private Game.StaticEventGroupRef FindGroup(RaceMapGameEvent marker)
	{
		foreach (Game.StaticEventGroupRef group in Env.play.reference.GetAll<Game.StaticEventGroupRef>())
		{
			if (("event_" + group.mapPositionId).ToLower() == marker.gameObject.name.ToLower())
				return group;
		}
		return null;
	}

	private void OnMarkerPress(RaceMapGameEvent marker, bool pressed)
	{
		if (pressed)
		{
			_dragged = false;
			return;
		}
		if (!_dragged && _ownState == OwnState.Show)
			Select(marker);
	}

	private void Select(RaceMapGameEvent marker)
	{
		_selected = marker;
		if (null == marker.OwnEventGroupRef)
			return;
		RaceMapScreen screen = GUIManager.Instance.RaceMapScreen as RaceMapScreen;
		if (null != screen)
			screen.ProcessRaceMapEventGroup(marker.OwnEventGroupRef);
	}

	private void MoveToSelected()
	{
		if (null == _selected || null == EventsParentTransform)
			return;
		Vector3 p = EventsParentTransform.localPosition;
		Vector3 m = _selected.transform.localPosition;
		EventsParentTransform.localPosition = new Vector3(-m.x, -m.y, p.z);
	}

	private void SetVisibleStep(float step)
	{
		_visibleStep = Mathf.Clamp01(step);
		if (null != OwnPanel)
			OwnPanel.alpha = _visibleStep;
	}

	void Update()
	{
		switch (_ownState)
		{
			case OwnState.HideToShow:
				SetVisibleStep(_visibleStep + Time.deltaTime * SWITCHSPEED);
				if (_visibleStep >= 1f)
					_ownState = OwnState.Show;
				break;
			case OwnState.ShowToHide:
				SetVisibleStep(_visibleStep - Time.deltaTime * SWITCHSPEED);
				if (_visibleStep <= 0f)
					Hide();
				break;
		}
	}
}
