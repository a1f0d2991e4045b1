/*
 * Shrinks a label's scale from DefSize so its text fits MaxWidth and MaxHeight. It recomputes when
 * the label's measured size changes, and on every frame in the editor. When selected, it draws the
 * bounds as a red gizmo. Width and height are scaled independently, so a label squeezed in one
 * direction changes its aspect.
 */
using UnityEngine;

/// <summary>
/// Устанавливает размер надписи (UILabel) исходя из указанной ширины и высоты.
/// </summary>
[ExecuteInEditMode]
public class LabelAutosize : MonoBehaviour
{
	private UILabel _ownLabel;
	private Transform _ownTransform;
	
	public float DefSize;
	public int MaxWidth;
	public int MaxHeight;
	
	private Vector3? _prevSize;
	
	private void Awake()
	{
		_ownTransform = transform;
		
		_ownLabel = gameObject.GetComponent<UILabel>();
		// Without a UILabel, the component logs an error and removes itself.
		if( null == _ownLabel )
		{
			Debug.LogError( "Script 'LabelAutosize' can't find own UILabel" );
			DestroyImmediate( this );
			return;
		}
	}
	
	private void OnDrawGizmosSelected()
	{
		var prevMatrix = Gizmos.matrix;
		// This matrix includes the local scale, so the coordinates below are divided by that scale
		// to keep the rectangle at its intended size.
		Gizmos.matrix = _ownTransform.localToWorldMatrix;
		
		var petOwnScale = _ownTransform.localScale;
		
		var relativeSize = _ownLabel.relativeSize;
		
		var offsetRect = new Vector2( 0.0f, 0.0f );
		
		// A zero limit draws the label's actual scaled size instead.
		var width = MaxWidth != 0 ? MaxWidth : petOwnScale.x * relativeSize.x;
		var height = MaxHeight != 0 ? MaxHeight : petOwnScale.y * relativeSize.y;
		
		// These offsets move the rectangle's origin from the pivot to its left and lower edges.
		// Centered pivots shift by half the size, and right or top pivots shift by the full size.
		switch( _ownLabel.pivot )
		{
		case UIWidget.Pivot.Top:
		case UIWidget.Pivot.Center:
		case UIWidget.Pivot.Bottom:
			offsetRect.x = -width * 0.5f;
			break;
		
		case UIWidget.Pivot.TopRight:
		case UIWidget.Pivot.Right:
		case UIWidget.Pivot.BottomRight:
			offsetRect.x = -width;
			break;
		}
		
		switch( _ownLabel.pivot )
		{
		case UIWidget.Pivot.TopLeft:
		case UIWidget.Pivot.Top:
		case UIWidget.Pivot.TopRight:
			offsetRect.y = -height;
			break;
			
		case UIWidget.Pivot.Left:
		case UIWidget.Pivot.Center:
		case UIWidget.Pivot.Right:
			offsetRect.y = -height * 0.5f;
			break;
		}
		
		// The rectangle is padded by one unit on every side so it stays visible around the text.
		DrawGizmosRect( 
			( offsetRect.x - 1.0f ) / petOwnScale.x, 
			( offsetRect.y - 1.0f ) / petOwnScale.y, 
			( width + 2.0f ) / petOwnScale.x, 
			( height + 2.0f ) / petOwnScale.y 
		);
		
		Gizmos.matrix = prevMatrix;
	}
	
	private void DrawGizmosRect( float left, float top, float width, float height )
	{
		Gizmos.color = Color.red;
		
		var topLeft = new Vector3( left, top, 0.0f );
		var topRight = new Vector3( left + width, top, 0.0f );
		var bottomRight = new Vector3( left + width, top + height, 0.0f );
		var bottomLeft = new Vector3( left, top + height, 0.0f );
		
		Gizmos.DrawLine( topLeft, topRight );
		Gizmos.DrawLine( topRight, bottomRight );
		Gizmos.DrawLine( bottomRight, bottomLeft );
		Gizmos.DrawLine( bottomLeft, topLeft );
	}

	private void Start()
	{
		_update( true );
	}

	private void Update()
	{
		var isPlaying = Application.isPlaying;
		
		// In the editor every frame is forced. In play mode the work runs only when the measured
		// size changed.
		_update( !isPlaying );
	}

	private void _update( bool forced )
	{
		var curSize = (Vector3)_ownLabel.relativeSize;
		
		if( !forced )
			if( _prevSize.HasValue )
				if( Mathf.Approximately( _prevSize.Value.x, curSize.x ) )
					if( Mathf.Approximately( _prevSize.Value.y, curSize.y ) )
						if( Mathf.Approximately( _prevSize.Value.z, curSize.z ) )
							return;
		
		_prevSize = curSize;
		
		var widthCoeff = 1.0f;
		var heightCoeff = 1.0f;
		
		if( 0 < MaxWidth )
		{
			// For example, relativeSize.x 15 and DefSize 20 give a width of 300. With MaxWidth 240
			// the coefficient is 0.8, so the x scale becomes 16.
			var curWidth = curSize.x * DefSize;
			if( MaxWidth < curWidth )
				widthCoeff = MaxWidth / curWidth;
		}

		if( 0 < MaxHeight )
		{
			var curHeight = curSize.y * DefSize;
			if( MaxHeight < curHeight )
				heightCoeff = MaxHeight / curHeight;
		}
		
		_ownTransform.localScale = new Vector3( 
			DefSize * widthCoeff,
			DefSize * heightCoeff,
			1.0f 
		);
	}
}
