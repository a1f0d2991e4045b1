/*
 * Tapjoy display ad sizes, each tagged with its pixel size through a Description attribute, and
 * the kinds of Tapjoy view.
 */
using System.ComponentModel;
using UnityEngine;

public enum TapjoyDisplayAdSize
{
    [Description("320x50")]
    SIZE_320X50 = 0,
    
    [Description("640x100")]
    SIZE_640X100 = 1,
    
    [Description("768x90")]
    SIZE_768X90 = 2
}

public enum TapjoyViewType
{
    OFFERWALL = 0,
    FULL_SCREEN_AD = 1,
    DAILY_REWARD_AD = 2,
    VIDEO_AD = 3,
}
