/*
 * Defines tricks and their grades. A trick lists grade ids that CacheReference resolves to grade
 * objects in the same order. Each grade finds its owning trick by searching all tricks for one
 * that lists the grade's id and is not AI-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class TrickGradeRef : ItemRef
    {
        public int scoring;
        public TrickRef parentTrick;
        
        /** METHODS **/
        
        public override void CacheReference(IReference reference)
        {
            // This search relies only on gradesIds, so it does not depend on
            // TrickRef.CacheReference having run. First throws InvalidOperationException if no
            // player trick lists this id. Any trick whose gradesIds is null throws at Contains.
            // When several tricks match, the first one GetAll returns wins.
            parentTrick = reference.GetAll<TrickRef>().First(t => t.gradesIds.Contains(id) && !t.usedByAIOnly);
        }

        public override ItemCategory GetItemCategory()
        {
            return ItemCategory.trick;
        }
    }

    public class TrickRef : ItemRef
    {
        public int tier;
        public List<string> gradesIds;
        public List<TrickGradeRef> grades;
        public string animation;
        public bool usedByAIOnly;
        public int pvpRPRequired;
        public float landingDuration;

        /** METHODS **/
        
        public override void CacheReference(IReference reference)
        {
            grades = gradesIds.Select(id => reference.Get<TrickGradeRef>(id)).ToList();
        }

        public override ItemCategory GetItemCategory()
        {
            return ItemCategory.trick;
        }
    }
}
