/*
 * Rotates through offer plates, showing one at a time. Update works only on every fourth frame.
 * With no plate shown, it shows the first enabled plate in list order. With one shown, it keeps
 * that plate while it is still enabled and under SHOW_TIME seconds old, then hides it and shows
 * the next enabled plate, if any.
 */
using System.Collections.Generic;
using UnityEngine;

public class OffersPlatesController : MonoBehaviour
{
    private const float SHOW_TIME = 7.0f;

    public List<OfferPlate> OffersPlates;

    private int? currentShownPlate = null;
    private float showTimer;

    private int updateStep;

    private int? FindNextAvailPlate(int curPlateNum)
    {
        // The next three indices are checked, wrapping around the list. With 5 plates and current
        // 3, the order is 4, 0, 1. With 3 plates or fewer, the current plate itself can be picked
        // again.
        for (int i = 1; i < 4; ++i)
        {
            int next_num = (curPlateNum + i) % OffersPlates.Count;
            if (OffersPlates[next_num].IsEnabled())
            {
                return next_num;
            }
        }

        return null;
    }

    private void Update()
    {
        // The counter runs 0 to 3, so the rotation logic runs once every four frames.
        if (updateStep < 3)
        {
            updateStep++;
            return;
        }

        updateStep = 0;

        if (currentShownPlate.HasValue)
        {
            if (OffersPlates[currentShownPlate.Value].IsEnabled() && Time.realtimeSinceStartup < showTimer + SHOW_TIME)
                return;

            var next_num = FindNextAvailPlate(currentShownPlate.Value);

            // Hide is called before Show, so when the next plate is the current one it ends up
            // shown.
            OffersPlates[currentShownPlate.Value].SetShowState(OfferPlate.ShowState.Hide);
            if (next_num.HasValue)
            {
                OffersPlates[next_num.Value].SetShowState(OfferPlate.ShowState.Show);
            }

            // With no enabled plate found this becomes null, and the next pass scans again from
            // index 0.
            currentShownPlate = next_num;
            showTimer = Time.realtimeSinceStartup;
        }
        else
        {
            for (int next_num = 0; next_num < OffersPlates.Count; ++next_num)
            {
                if (OffersPlates[next_num].IsEnabled())
                {
                    OffersPlates[next_num].SetShowState(OfferPlate.ShowState.Show);

                    currentShownPlate = next_num;
                    showTimer = Time.realtimeSinceStartup;

                    return;
                }
            }
        }
    }
}
