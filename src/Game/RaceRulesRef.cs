/*
 * Race rule set with a mode, countdown, scoring and spacing values, and a lap count. Its four
 * texts are localized from their ids on each read.
 */
namespace Game
{
    public class RaceRulesRef : EntityRef
    {
        /// <summary>
        /// All four text properties ignore assignment through their private setters; change the
        /// matching Id field instead.
        /// </summary>
        public string description
        {
            get { return ResolveString(descriptionId); }
            private set { }
        }

        public string name
        {
            get { return ResolveString(nameId); }
            private set { }
        }

        public string introText
        {
            get { return ResolveString(introTextId); }
            private set { }
        }

        public string introCaption
        {
            get { return ResolveString(introCaptionId); }
            private set { }
        }

        public RaceMode raceMode;
        public float countDownPeriodMs;
        public float perfectJumpScore;
        public float distanceBetweenVehicles;
        public int lapsCount;
        public float scoreGainDurationCoef;
        public string descriptionId;
        public string nameId;
        public string introTextId;
        public string introCaptionId;
    }
}
