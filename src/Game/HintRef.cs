/*
 * Hint record with a type and a text localized from hintTextId each time hintText is read.
 */
namespace Game
{
    public class HintRef : EntityRef
    {
        public string hintText
        {
            get { return ResolveString(hintTextId); }
            private set { }
        }

        public HintType hintType;
        public string hintTextId;
    }
}
