/*
 * One race event that ties together the AI vehicle, tricks and opponent id, rules, track,
 * precision and penalty settings, judges, rewards and story cutscenes. CacheReference resolves its
 * id fields except aiOpponentId and aiStyleCurveId, and also locates the chain that lists this
 * event. The get_ XP accessors let overrides replace the raw XP rewards.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class StaticEventRef : EntityRef
    {
        public string name
        {
            get { return ResolveString(nameId); }
            private set { }
        }

        public string description
        {
            get { return ResolveString(descriptionId); }
            private set { }
        }

        public string nameId;
        public string descriptionId;
        public string aiVehicleId;
        public VehicleRef aiVehicle;
        public string aiOpponentId;
        /// <summary>
        /// aiOpponentId and aiStyleCurveId are kept as ids; CacheReference does not resolve them.
        /// </summary>
        public string aiStyleCurveId;
        public List<string> aiTricksIds;
        public List<TrickRef> aiTricks;
        public string rulesId;
        public RaceRulesRef rules;
        public string trackId;
        public RaceTrackRef track;
        public string startPrecisionId;
        public StartPrecisionRef startPrecission;
        public string precissionId;
        public RacePrecissionRef precission;
        public string penaltiesId;
        public RacePenaltiesRef penalties;
        public List<string> judgesIds;
        public List<JudgeRef> judges;
        /// <summary>
        /// These are plain reward amounts with no get_ accessor, so overrides do not reach them
        /// through this class.
        /// </summary>
        public int reward_winSC;
        public int reward_loseSC;
        public int reward_winHC;
        public int reward_winAgainSC;
        public int reward_loseAgainSC;

        /// <summary>
        /// XP for passing the race is awarded only on the first completion
        /// </summary>
        public int reward_winXP;

        /// <summary>
        /// XP for losing the race is awarded always, no matter if it is a first attempt or not
        /// </summary>
        public int reward_loseXP;

        /// <summary>
        /// Each story id list resolves into cutscenes in the same order; all three lists must be
        /// non-null.
        /// </summary>
        public List<string> storyIntroId;
        public List<StoryCutsceneRef> storyIntro;
        public List<string> storyWinId;
        public List<StoryCutsceneRef> storyWin;
        public List<string> storyLoseId;
        public List<StoryCutsceneRef> storyLose;

        public StaticEventChainRef parentEvtChain;

        public string charIcon;

        public bool supportPvp = true;

        /// <summary>
        /// Returns an override stored under the field name when one exists, otherwise the field.
        /// </summary>
        public int get_reward_winXP()
        {
            return (int)GetOverrideOrDefault("reward_winXP", reward_winXP);
        }

        public int get_reward_loseXP()
        {
            return (int)GetOverrideOrDefault("reward_loseXP", reward_loseXP);
        }

        public override void CacheReference(IReference reference)
        {
            // base.CacheReference is not invoked. Every id list used below must be non-null
            // because Select throws on a null source.
            rules = reference.Get<RaceRulesRef>(rulesId);
            aiVehicle = reference.Get<VehicleRef>(aiVehicleId);
            track = reference.Get<RaceTrackRef>(trackId);
            startPrecission = reference.Get<StartPrecisionRef>(startPrecisionId);
            precission = reference.Get<RacePrecissionRef>(precissionId);
            penalties = reference.Get<RacePenaltiesRef>(penaltiesId);
            storyIntro = storyIntroId.Select(id => reference.Get<StoryCutsceneRef>(id)).ToList();
            storyWin = storyWinId.Select(id => reference.Get<StoryCutsceneRef>(id)).ToList();
            storyLose = storyLoseId.Select(id => reference.Get<StoryCutsceneRef>(id)).ToList();
            judges = judgesIds.Select(id => reference.Get<JudgeRef>(id)).ToList();
            aiTricks = aiTricksIds.Select(id => reference.Get<TrickRef>(id)).ToList();

            // Scans all chains and takes the first whose eventsIds contains this event's id. If
            // none does, First throws InvalidOperationException; if several do, the earliest in
            // GetAll order wins.
            parentEvtChain = reference.GetAll<StaticEventChainRef>().First(ch => ch.eventsIds.Contains(this.id));
        }
    }
}
