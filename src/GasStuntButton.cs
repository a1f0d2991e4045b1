/*
 * Shows one sprite at a time and steps to the next in a loop. The step interval depends on State:
 * 0 after release, 1 after a tap. Awake starts the object and every sprite hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class GasStuntButton : ButtonHelper
{
	public List<UISprite> sprites;
	public List<float> statesFlipInterval;
	float _time;
	int currentSprite;
	int State { get; set; }

    void Awake()
    {
		State = 0;
        gameObject.SetActive(false);
		_time = 0.0f;
		
		AddOnTapDelegate(this.OnTap);
        AddOnReleaseDelegate(this.OnRelease);
		for(int i = 0; i < sprites.Count; i++)
			sprites[i].gameObject.SetActive(false);

    }
	
	void OnTap()
	{
		State = 1;
	}
	
	void OnRelease()
	{
		State = 0;
	}
	
	protected override void Update()
    {
		
		_time += Time.deltaTime;
		// State indexes statesFlipInterval, so the list needs at least two entries.
		if(_time > statesFlipInterval[State]){
			
			// Subtracting rather than zeroing carries leftover time into the next interval.
			_time -= statesFlipInterval[State];
			int oldSprite = currentSprite;
			currentSprite = (currentSprite+1)%sprites.Count;	
			sprites[currentSprite].gameObject.SetActive(true);
			sprites[oldSprite].gameObject.SetActive(false);
		}
			
	}
}
