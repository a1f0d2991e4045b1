/*
 * Timed bonus with an hour count and an item resolved from itemId after the base caching step. It
 * also has three messages, for start, notification and grant, each localized from its id on every
 * read.
 */
namespace Game
{
    public class TimedBonusRef : EntityRef
    {
        public string startMessage
        {
            get { return ResolveString(startMessageId); }
            private set { }
        }

        public string notificationMessage
        {
            get { return ResolveString(notificationMessageId); }
            private set { }
        }

        public string grantMessage
        {
            get { return ResolveString(grantMessageId); }
            private set { }
        }

        public int timeHours;
        public string itemId;
        public ItemRef item;
        public string startMessageId;
        public string notificationMessageId;
        public string grantMessageId;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            item = reference.Get<ItemRef>(itemId);
        }
    }
}
