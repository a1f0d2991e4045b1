/*
 * In Start, scales the sprite to cover the active UI screen and moves it to x=0, y=0 while keeping
 * its depth.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FullScreenSpriteScaler : MonoBehaviour 
{
	public enum ScaleType{ Vertical,
		Horizontal,
		Both}
	
	public Vector2 OriginalPictureSize;
	
	public ScaleType scaleType=ScaleType.Both;	
	
   void Start() 
	{
		
		switch(scaleType)
		{
		case ScaleType.Both:		
			// Both stretches to 102% of the screen plus 2 units on each axis and ignores the
			// picture's aspect.
			transform.localScale = new Vector3(2+UIManager.ActiveScreenWidth*1.02f,2+UIManager.ActiveScreenHeight*1.02f,1);
			break;
		case ScaleType.Horizontal:
			{
			float width = UIManager.ActiveScreenWidth;
			// Fits the width and keeps the aspect: a 1024-wide screen with a 2048x1024 picture
			// gives a scale of 1026x514.
			float height = width*OriginalPictureSize.y/OriginalPictureSize.x;
			transform.localScale = new Vector3(2+width,2+height,1);
			}
			break;
		case ScaleType.Vertical:
			
			{
			float height = UIManager.ActiveScreenHeight;
			float width = height*OriginalPictureSize.x/OriginalPictureSize.y;
			transform.localScale = new Vector3(2+width,2+height,1);
			}
			
			break;			
		}
		
		
		transform.position = new Vector3(0,0,transform.position.z);
		
    }
}
