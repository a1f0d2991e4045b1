/*
 * Sizes a speech balloon around its label, shifts it to one side of its parent, and can destroy
 * itself when tapped. SetText sets the background and collider size, and SetTile reads that size
 * to place the balloon, so SetText must run first.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BalloonMessage : ButtonHelper
{
	public float BorderSize;
	public float BottomTailHeight;
	public float TileOffsetX;

	public UISlicedSprite BackgroundLeft;
	public UISlicedSprite BackgroundRight;
	public UILabel Label;
	
	public enum TileSide
	{
		Left,
		Right,
	}
	private TileSide _tileSide;
	
	protected override void Update ()
	{
		base.Update ();
	}
	
	public void SetText( string msgTxt )
	{ SetText( msgTxt, 0.0f, 0 ); }
	
	public void SetText( string msgTxt, float lineWidth, int linesCount )
	{
		Label.text = msgTxt;
		
		Vector2 sizeLabel =  Label.relativeSize;
		sizeLabel.x *= Label.transform.localScale.x;
		sizeLabel.y *= Label.transform.localScale.y;
		
		// The balloon is the label's scaled size plus a border on every side, with the tail height
		// added to y. For example, a 200x40 label with border 10 and tail 15 gives 220x75.
		Vector2 sizeBalloon = sizeLabel + new Vector2( BorderSize * 2.0f, BorderSize * 2.0f + BottomTailHeight );
		
		BackgroundLeft.transform.localPosition = Vector3.zero;
		BackgroundRight.transform.localPosition = Vector3.zero;
		BackgroundLeft.transform.localScale = sizeBalloon;
		BackgroundRight.transform.localScale = sizeBalloon;
		
		// The label is lifted by the tail height, which is the extra height the balloon gained in
		// y.
		Label.transform.localPosition = new Vector3( 
			0.0f,
			BottomTailHeight,
			0.0f 
		);

		BoxCollider myBoxCollider = gameObject.GetComponent<BoxCollider>();
		myBoxCollider.center = Vector3.zero;
		myBoxCollider.size = BackgroundLeft.transform.localScale;
	}
	
	public void SetTile( TileSide tileSide )
	{
		_tileSide = tileSide;
		
		// This is half the balloon width plus TileOffsetX. For example, width 220 and TileOffsetX
		// 30 give 125, which becomes -125 for Right, so Left and Right place the balloon on
		// opposite sides.
		float tileOffsetX = ( BackgroundLeft.transform.localScale.x + TileOffsetX ) * 0.5f;
		
		switch( tileSide )
		{
		case TileSide.Left:
			BackgroundRight.gameObject.SetActive( false );
			BackgroundLeft.gameObject.SetActive( true );
			break;
		
		case TileSide.Right:
			BackgroundRight.gameObject.SetActive( true );
			BackgroundLeft.gameObject.SetActive( false );
			tileOffsetX = -tileOffsetX;
			break;
		}
		
		base.gameObject.transform.localPosition = new Vector3(
			tileOffsetX,
			BackgroundLeft.transform.localScale.y*0.5f, 0.0f 
		);
	}

	/// <summary>
	/// Adds or removes Close as a tap handler, so a tap destroys the whole balloon object.
	/// </summary>
	public void SetCloseOnTap( bool needClose )
	{
		if( needClose )
			AddOnTapDelegate( Close );
		else
			RemoveOnTapDelegate( Close );
	}
	
	public void Close()
	{
		Destroy( gameObject );
	}
}
