/*
 * Animates a row of energy cells toward EnergyCount in play mode. It moves the shown count by one
 * per frame and gives every cell the same count, so each cell decides its own look; in the editor
 * it lays the cells out in a row instead.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class EnergyBar : MonoBehaviour {

	public List<EnergyCell> energySlots;

    public int EnergyCount = 0;
    
    public float energySlotWidth = 22.18f;

    /// <summary>
    /// Starts at -1, so the first play-mode Update steps it to 0; reaching 3 from there takes three
    /// more frames.
    /// </summary>
    private int _prevEnergyCount = -1;

    private void Update()
	{
        if (Application.isPlaying == true)
        {
            EnergyCount = Mathf.Clamp(EnergyCount, 0, energySlots.Count);
            int newEnergyCount = EnergyCount;

            if (_prevEnergyCount != newEnergyCount)
            {
                if (_prevEnergyCount < newEnergyCount)
                {
                    _prevEnergyCount += 1;
                }
                else
                {
                    _prevEnergyCount -= 1;
                }

                for (int i = 0; i < energySlots.Count; ++i)
                {
                    energySlots[i].EnabledCellsCount = _prevEnergyCount;
                }
            }
        }
        else
        {
            for (int i = 0; i < energySlots.Count; ++i)
            {
                // Slot i sits at x = energySlotWidth * i, e.g. the third slot at 44.36, with z at
                // -10.
                energySlots[i].transform.localPosition = new Vector3(0f + energySlotWidth * i, 0f, -10f);
            }
        }
    }
}
