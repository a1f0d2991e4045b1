/*
 * AI opponent profile. opponent_name serves as the localization id behind opponent_name_Localized
 * and is resolved on each read. The ai_ ids, range values, score coefficients and
 * customizationKitId are stored as given and are not resolved in this class.
 */
namespace Game
{
    public class OpponentRef : EntityRef
    {
        public string opponent_name_Localized
        {
            get { return ResolveString(opponent_name); }
            private set { }
        }

        public string opponent_name;
        public string opponent_picture;
        public string ai_startId;
        public string ai_stepUpId;
        public string ai_stuntId;
        public string ai_quitebehindId;
        public string ai_closinginId;
        public string ai_toetotoeId;
        public string ai_rightbehindmeId;
        public string ai_quiteaheadId;
        public float ai_toetotoe_range;
        public float ai_closingin_range;
        public float ai_rightbehindme_range;
        public float ai_min_score_coef;
        public float ai_max_score_coef;
        public string customizationKitId;
    }
}
