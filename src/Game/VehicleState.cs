/*
 * Describes one vehicle's parts, socketed items, customizations and gear as references, plus an
 * id-string form of the same data for transfer. Clone builds a new state whose lists and socket
 * dictionary are its own containers, filled with the same references through
 * LangUtils.AddCollection. The transferable constructor and Deploy map between the two forms
 * through ids and IReference, carrying the vehicle, parts, socketed items and gear.
 */
namespace Game {
using Game;
using System.Collections.Generic;
using System.Linq;

public class VehicleState : EntityState {
    
    /* Core data */
    public VehicleRef vehicle;
    
    public List<VehiclePartRef> partsOwned = new List<VehiclePartRef>();
	public List<VehiclePartRef> partsEquipped = new List<VehiclePartRef>();
    public Dictionary<Socket, VehicleSocketItemRef> socketedItems = new Dictionary<Socket, VehicleSocketItemRef>();
    
    public List<CustomizationRef> customizationsOwned = new List<CustomizationRef>();
	public Dictionary<CustomizationSlot, CustomizationRef> customizationsEquipped = new Dictionary<CustomizationSlot, CustomizationRef>();
	
	public List<CustomizationRef> gearOwned = new List<CustomizationRef>();
	public CustomizationRef gearEquipped;
    
    public VehicleState Clone() {
        
        VehicleState clone = new VehicleState();
        
        clone.vehicle = vehicle;
        
        LangUtils.AddCollection(clone.partsOwned, partsOwned);
        LangUtils.AddCollection(clone.partsEquipped, partsEquipped);
        // The Dictionary copy constructor gives the clone its own dictionary with the same
        // socket-to-item entries, so a later change to either mapping does not reach the other.
        clone.socketedItems = new Dictionary<Socket, VehicleSocketItemRef>(socketedItems);
        
        LangUtils.AddCollection(clone.gearOwned, gearOwned);
        clone.gearEquipped = gearEquipped;
        
        return clone;
    }
}

/* State (transferable) */
public class VehicleStateTransferable : EntityState {
    public string vehicle;
    
    public List<string> partsOwned = new List<string>();
	public List<string> partsEquipped = new List<string>();
    public SortedDictionary<Socket, string> socketedItems = new SortedDictionary<Socket, string>();
    
    public List<string> customizationsOwned = new List<string>();
    public SortedDictionary<CustomizationSlot, string> customizationsEquipped = new SortedDictionary<CustomizationSlot, string>();
    
    /// <summary>
    /// Unlike the other lists, this one starts null and stays null when the source has no gear
    /// list, which is why Deploy checks it.
    /// </summary>
    public List<string> gearOwned;
	public string gearEquipped;
    
    public VehicleStateTransferable(VehicleState src) {

        vehicle = src.vehicle.id;

        partsOwned = src.partsOwned.Select(i => i.id).ToList();
        partsEquipped = src.partsEquipped.Select(i => i.id).ToList();
        // The keys come from a Dictionary and are unique, so Add cannot hit a duplicate; the
        // SortedDictionary keeps the entries ordered by Socket.
        foreach (Socket socket in src.socketedItems.Keys) socketedItems.Add(socket, src.socketedItems[socket].id);
        
        if (src.gearOwned != null) gearOwned = src.gearOwned.Select(i => i.id).ToList();
        if (src.gearEquipped != null) gearEquipped = src.gearEquipped.id;
    }
    
    public VehicleState Deploy(IReference reference) {
        VehicleState vehicleState = new VehicleState();
        vehicleState.vehicle = reference.Get<VehicleRef>(vehicle);
        
        vehicleState.partsOwned = partsOwned.Select(i => reference.Get<VehiclePartRef>(i)).ToList();
        vehicleState.partsEquipped = partsEquipped.Select(i => reference.Get<VehiclePartRef>(i)).ToList();

        if (socketedItems != null) {
            foreach (Socket socket in socketedItems.Keys) vehicleState.socketedItems.Add(socket, reference.Get<VehicleSocketItemRef>(socketedItems[socket]));
        }
        
        // When gearOwned is null, the deployed state keeps the empty list from its field
        // initializer, so a transfer without gear yields an empty list, not null.
        if (gearOwned != null) vehicleState.gearOwned = gearOwned.Select(i => reference.Get<CustomizationRef>(i)).ToList();
        if (gearEquipped != null) vehicleState.gearEquipped = reference.Get<CustomizationRef>(gearEquipped);
        
        return vehicleState;
    }
}
}
