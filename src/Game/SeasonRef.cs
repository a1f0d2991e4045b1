/*
 * Describes a season with start and end dates, prizes and a token. CacheReference turns the id
 * fields into resolved objects and keeps the order of prizesIds, so prizes and token are filled
 * only after it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class SeasonRef : EntityRef
    {
        public string nameId;
        public DateTime dateStarting;
        public DateTime dateEnding;
        public List<string> prizesIds;
        public List<SeasonPrizeRef> prizes;
        public string tokenId;
        public TokenRef token;
        public string tag;
        
        /** PROPERTIES **/

        public string name
        {
            get { return ResolveString(nameId); }
            private set { }
        }

        /** METHODS **/
        
        public override void CacheReference(IReference reference)
        {
            // Select throws ArgumentNullException if prizesIds is null, and duplicate ids produce
            // duplicate prize entries.
            prizes = prizesIds.Select(i => reference.Get<SeasonPrizeRef>(i)).ToList();
            token = reference.Get<TokenRef>(tokenId);
        }
    }
}
