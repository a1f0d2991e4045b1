/*
 * Describes a judge with a preferred trick and scoring value. CacheReference turns the stored
 * trick id into the TrickRef object, so prefferedTrick is filled only after that call.
 */
namespace Game
{
    public class JudgeRef : EntityRef
    {
        public string nameId;
        public string icon;
        public string prefferedTrickId;
        public TrickRef prefferedTrick;
        public float prefferedScoring;
        
        /** PROPERTIES **/

        public string name
        {
            get { return ResolveString(nameId); }
            private set { }
        }
        
        /** METHODS **/
        
        public override void CacheReference(IReference reference)
        {
            prefferedTrick = reference.Get<TrickRef>(prefferedTrickId);
        }
    }
}
