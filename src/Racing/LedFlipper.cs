using UnityEngine;

namespace Racing {
/// <summary>
/// Swaps an LED texture per frame through a cycle and scrolls the shared material offset once each
/// cycle.
/// </summary>
internal class LedFlipper : MonoBehaviour {

	public MeshRenderer TargetMaterialInstance;
	
	public Texture2D[] Textures;


	public float CycleTimeSec = 5f; // Duration of a whole cycle in seconds.

	public float UShiftPerCycle; // Absolute Horizontal shift of Texture coords per cycle.
	public float VShiftPerCycle = 0.25f; // Absolute Vertical shift of Texture coords per cycle.


	private float timeElapsed = 0;
	private int prevFrameIndex = -1;


	public void Update() {
		timeElapsed += Time.deltaTime;

		// Determine the current frame index in the whole cycle. 
		int frameIndex =
			Mathf.RoundToInt(
				( timeElapsed/CycleTimeSec - Mathf.Floor(timeElapsed/CycleTimeSec) )
				*(Textures.Length-1));


		// Textures.Length-1 is the last index reached, so the first and last textures each get
		// half a slot; for example 5 textures over 5 s switch at 0.625, 1.875 s and so on.
		if (prevFrameIndex != frameIndex) {
			// A lower index means the cycle wrapped around.
			if (frameIndex < prevFrameIndex) {
			
				// Roll the LED matrix offset up and right.

				Vector2 crtOffset = TargetMaterialInstance.sharedMaterial.mainTextureOffset;

				// This writes to the shared material, so every renderer using it scrolls too.
				TargetMaterialInstance.sharedMaterial.mainTextureOffset = crtOffset + new Vector2(UShiftPerCycle, VShiftPerCycle);
			}

			// Change the texture.
			TargetMaterialInstance.sharedMaterial.mainTexture = Textures[frameIndex];
			
		
			// Cache the frame index for the next run.
			prevFrameIndex = frameIndex;
		}
	}
	

}

} // namespace Racing
