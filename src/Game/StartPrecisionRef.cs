/*
 * Start-phase precision ratios with an extra time value.
 */
namespace Game
{
    public class StartPrecisionRef : RacePrecissionRef
    {
        public float time;
    }
}
