namespace Game
{
// As far as entity state may depend on ongoing progress going in real time,
// there can be needed a way to specify such dependencies.
//
// For example: production, mechanics, abilities, consumables, WOW-sample (race + vehicles).
//
// Lets abstract it as a object (temporary entity object) that gets deleted when some process ends. 
// To simplify (avoid explicit dependency declarations and support of consistency between states which they are part of) 
// there can be unknown engine that tracks ebb and flow of real time and,
// when a temporary entity must go down, sets it's execution aside to be considered in beginning of next method happens to be original for it.
// When time comes, engine concatenates manipulations for marked temporary entities on grin that would not be seeable otherwise.  
// However it pain to mention, developer still has a possibility to ignore the engine and work with it's aside daily production and processes manually.
// 
// In vast majority of cases, temporary entities require storage of start and end dates,
// additional storage only may require methods refreshes - theirs executions maybe provoked on time of potential result use.
// In meantime all the type remain as common as enough to not raise any problems with different facets and domains.
// As far as native temporary entities are well about geometry (linear progressing), lets specify countDurable
// (that is about algebra structure) as a way of construction specialized types.
// Potentially, time is also a countDurable. 
public abstract class Durable
{}
}
