/*
 * Abstract base for references keyed by id, each holding an IReference. GetOverrideOrDefault asks
 * that IReference for a patch for this id and property, and returns defaultValue when no patch
 * exists. ResolveString reads a string from the "Reference" table and puts paramN and paramM in
 * place of {n} and {m}. For example, "Win {n} races" with paramN "3" becomes "Win 3 races".
 * CacheReference is an empty virtual hook.
 */
using System;
using Zenmetor.Localization;
using System.Linq;

namespace Game
{
    public abstract class EntityRef
    {
        public string id;
        public string refClass;
        public string paramN;
        public string paramM;

        public IReference reference;

		public virtual void CacheReference(IReference reference)
        {

        }

        protected EntityRef()
        {
        }

		protected object GetOverrideOrDefault(string propertyName, object defaultValue)
		{
		    // reference must be set before this call, or it throws a NullReferenceException.
		    object overrideValue = reference.GetPatch(id, propertyName);
		    if (overrideValue != null) { return overrideValue; }
		    return defaultValue;
		}
		
        protected string ResolveString(string strId)
        {
            var result = Strings.GetParticularString("Reference", strId);
            if (result.Contains("{n}")) { result = result.Replace("{n}", paramN); }
            if (result.Contains("{m}")) { result = result.Replace("{m}", paramM); }
            return result;
        }
    }

}
