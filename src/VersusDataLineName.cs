/*
 * Comparison row kinds, numbered from 0 in declaration order.
 */
using UnityEngine;

public enum VersusDataLineName
{
    JUMP1 = 0,
    JUMP2,
    JUMP3,
    LAP1,
    LAP2,
    LAP3,
    FINAL_TIME,
    FINAL_SCORE,
    RACE_TIME,
    STYLE,
    BEST_HEIGHT,
    BONUS_SCORE
}
