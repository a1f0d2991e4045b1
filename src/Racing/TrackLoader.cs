namespace Racing
{
    /// <summary>
    /// Starts a race: the track named by the event (RaceTrackRef.trackPrefab) is a level of its own,
    /// whose Race object then adds the HUD; it loads behind the loading screen.
    /// </summary>
    public static class TrackLoader
    {
        public static void LoadTrack(string trackName)
        {
            Loading.Load(trackName, true, true);
        }
    }
}
