// Loading the mapping of the entity reference -> prefab.  Mapping is taken from
// Assets/3-Resources/offlineREF.xml which should be pulled nightly from the CMS.
// The pre-fabs are located in Assets/3-Resources/.
	
using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// Catalogue of static entity refs, keyed by string id.
	/// </summary>
	public interface IReference
	{
		// Tune store groups etc
		// Iter is set to specified ref type.
		List<T> GetAll<T>() where T : EntityRef;
		// Get ref of type T by its id.
		// If ref with such not found or its type is not T
		// then null is returned.
		T Get<T>(string id) where T : EntityRef;
		// Same as Get<T>(id) but does not raise exceptions
		// nor logs warnings in case of errors.
		T Find<T>(string id) where T : EntityRef;
		
		// Get store group ( aka wares )
		List<T> GetStoreGroup<T>() where T : PricedRef;
		
		//
		// Force the ststia (files) to be loaded. Call at least once
		// this this object is valid
		// Call once per game frame.
		void Tick();

		/// <summary>
		/// Clears loaded refs; Tick must run again before the object is valid.
		/// </summary>
		void Reset();
		
		//--------------------------------------------
		// Patches
		object GetPatch( string refId, string propertyName );
		/// <summary>
		/// Patch state of one property of an entity.
		/// </summary>
		PatchState GetPatchStateForEntity( EntityRef entity,
										   string propertyName );
		/// <summary>
		/// Group-wide patch state, looked up by group name.
		/// </summary>
		PatchState GetPatchStateForGroup( string group );
    }
}
