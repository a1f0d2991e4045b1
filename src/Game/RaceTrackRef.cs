/*
 * Track record naming a prefab, with forward and upward wind forces and a step-up boost.
 */
namespace Game
{
    public class RaceTrackRef : EntityRef
    {
        public string trackPrefab;
        public float windForce_Forward;
        public float windForce_Upward;
        public float stuntUp_Boost;
    }
}
