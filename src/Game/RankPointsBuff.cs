/*
 * A time-limited buff that holds one bonus ratio.
 */
namespace Game
{
public class RankPointsBuff : TimeDurable
{
public float bonusRatio;
}
}
