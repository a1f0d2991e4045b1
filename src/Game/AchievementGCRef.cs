/*
 * Achievement definition whose name and description are localized from nameId and descriptionId on
 * every read. It also holds a texture, gcId, maxValue, two free parameters, a type and a category,
 * and says whether to report during the tutorial.
 */
namespace Game
{
    public class AchievementGCRef : EntityRef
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
        public bool reportDuringTutorial;
        public string texture;
        public string gcId;
        public float maxValue;
        public string param1;
        public string param2;
        public AchievementType type;
        public AchievementCategory category;
    }
}
