/*
 * Builds an in-memory registry of game reference records from XML and layers time-scheduled
 * overrides on top of it. ParseTables creates or reuses one object per record, fills its public
 * fields or properties by reflection through DeserializeAttribute, and registers it under its
 * class and every ancestor type. It then drops the cached views and lets types with a
 * CacheReference method link to other records. GetAll and GetDictionary build per-type views on
 * first use and keep them until the next parse or Reset. ParsePatchingSchedule must run before
 * Tick, which snapshots the patches active at current play time; GetPatch and the GetPatchState
 * methods read only that snapshot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Game
{
    public class Reference : IReference
    {
        /// <summary>
        /// Keyed by the record's class and each of its base types up to object, then by id, so a
        /// lookup by a base type also sees records of all derived classes.
        /// </summary>
        private Dictionary<Type, Dictionary<string, EntityRef>> refs = new Dictionary<Type, Dictionary<string, EntityRef>>();
        /// <summary>
        /// Per-type cache of the sorted List&lt;T&gt; built by GetAll, stored as object because T
        /// differs per entry; cleared whenever refs may have changed.
        /// </summary>
        private Dictionary<Type, object> refsAsLists = new Dictionary<Type, object>();
	    /// <summary>
	    /// Per-type cache of the Dictionary&lt;string, T&gt; built by GetDictionary, stored as
	    /// object for the same reason.
	    /// </summary>
	    private Dictionary<Type, object> refsAsDicts = new Dictionary<Type, object>();

        public Reference()
        {
            // Fixed en-US format that ignores user overrides, so DateTime attributes parse the
            // same way whatever the machine culture.
            dateTimeFormatInfo = new CultureInfo("en-US", false).DateTimeFormat;
        }

	    /// <summary>
	    /// Drops all registered records and cached views; the patch schedule and the ongoing-patch
	    /// snapshot are left as they are.
	    /// </summary>
	    public void Reset()
	    {
		    refs = new Dictionary<Type, Dictionary<string, EntityRef>>();
            refsAsLists.Clear();
		    refsAsDicts.Clear();
	    }

	    /// <summary>
	    /// Builds the list once per T from every record registered under T, subclass records
	    /// included, sorted by id. Later calls return the same cached instance, so a change a
	    /// caller makes to it is seen by every caller until the cache is cleared. Throws
	    /// KeyNotFoundException if nothing was ever registered under T.
	    /// </summary>
	    public List<T> GetAll<T>() where T : EntityRef
	    {
		    if(!refsAsLists.ContainsKey(typeof(T)))
		    {
			    List<T> list = refs[typeof(T)].Values.Cast<T>().ToList();
			    list.Sort((i, j) => i.id.CompareTo(j.id));
			    refsAsLists[typeof(T)] = list;
		    }
            return (List<T>)refsAsLists[typeof(T)];
	    }

	    /// <summary>
	    /// Built once and cached like GetAll, with keys taken from each record's id member; throws
	    /// when no record was registered under T.
	    /// </summary>
	    public Dictionary<string, T> GetDictionary<T>() where T : EntityRef
	    {
		    if(!refsAsDicts.ContainsKey(typeof(T)))
		    {
		        refsAsDicts[typeof(T)] = refs[typeof(T)].Values.ToDictionary(i => i.id, i => i as T);
		    }
		    return (Dictionary<string, T>)refsAsDicts[typeof(T)];
	    }
	
	    /// <summary>
	    /// Returns null rather than throwing when the type or id is unknown, because Find does the
	    /// presence check first.
	    /// </summary>
	    public T Get<T>(string id) where T : EntityRef
	    {
		    T result = Find<T>(id);
		    if(result == null)
		    {
			    return null;
		    }
		    return (T)refs[typeof(T)][id];
	    }
	
	    /// <summary>
	    /// Returns null if either the type or the id is absent; the cast holds because AddRef only
	    /// places a record under its own class and that class's ancestors.
	    /// </summary>
	    public T Find<T>(string id) where T : EntityRef
	    {
		    if(refs.ContainsKey(typeof(T)) && refs[typeof(T)].ContainsKey(id))
		    {
			    return (T)refs[typeof(T)][id];
		    }
		    return null;
	    }

        /// <summary>
        /// Filters the cached, id-sorted list of T by inStore and returns a new list each call, in
        /// the same order.
        /// </summary>
        public List<T> GetStoreGroup<T>() where T : PricedRef
        {
            return GetAll<T>().FindAll(i => i.inStore);
        }

        /// <summary>
        /// Registers each curve under its runtime class and all its base classes, keyed by its id,
        /// replacing any earlier record with that id under those types.
        /// </summary>
        public void ParseCurves(CurveRegistry[] curves)
        {
            foreach (var curveRegistry in curves)
            {
                foreach (var curve in curveRegistry.curves)
                {
                    AddRef(curve.GetType(), curve, curve.id);
                }
            }
        }

	    /// <summary>
	    /// Expects a root element holding one element per entity type, each with a records child
	    /// whose children carry id and refClass attributes. Calling it again with another stream
	    /// overlays onto existing records: a record whose class and id are already registered is
	    /// reused, and only the attributes present are rewritten.
	    /// </summary>
	    public void ParseTables(Stream xmlReference)
	    {
		    Assembly assembly = Assembly.GetExecutingAssembly();

		    XmlDocument doc = new XmlDocument();
		    doc.Load(XmlReader.Create(xmlReference));
	
		    XmlElement root = doc.DocumentElement;

		    if(root.HasChildNodes)
		    {
			    foreach(XmlNode entityElement in root.ChildNodes)
			    {
				    // Each entity element is expected to contain a records element; a record's
				    // class comes from its own refClass attribute, not from the entity element.
				    XmlNode recordsElement = entityElement.SelectSingleNode("records");
				    if(recordsElement.HasChildNodes)
				    {
					    foreach(XmlNode recordElement in recordsElement.ChildNodes)
					    {
						    XmlAttributeCollection attributes = recordElement.Attributes;
						    // Records without refClass are skipped silently, while a missing id
						    // throws on the next read.
						    if(attributes["refClass"] == null)
						    {
							    continue;
						    }

						    string refId = attributes["id"].Value;
						    string refClass = attributes["refClass"].Value;

						    // refClass is a simple name resolved inside the Game namespace of this
						    // assembly, e.g. refClass="Weapon" maps to Game.Weapon.
						    Type refClassType = assembly.GetType("Game." + refClass);

						    if(refClassType == null)
						    {
							    throw new Exception(string.Format("Entity class {0} not found in assembly.", refClass));
						    }

						    EntityRef refRecord = null;

						    // Reuse is checked under the exact class only, so a record with the
						    // same id under a different class is not reused; AddRef will overwrite
						    // it in the base-type buckets the two classes share.
						    if(refs.ContainsKey(refClassType) && refs[refClassType].ContainsKey(refId))
						    {
							    refRecord = refs[refClassType][refId];
						    }
						    if(refRecord == null)
						    {
							    // The class needs a public parameterless constructor.
							    refRecord = (EntityRef)Activator.CreateInstance(refClassType);
						    }

						    // Set on reused records as well, pointing each one at the registry
						    // doing the parse.
						    refRecord.reference = this;

						    // Every attribute, id and refClass included, must name a public field
						    // or property of the class; fields are tried first, then properties,
						    // and otherwise parsing stops with an exception.
						    foreach(XmlAttribute attribute in attributes)
						    {
							    FieldInfo fieldInfo = refClassType.GetField(attribute.Name);
							    if(fieldInfo != null)
							    {
								    object deserializedAttribute = DeserializeAttribute(attribute.Value, fieldInfo.FieldType, refId);
								    if(deserializedAttribute != null)
								    {
									    fieldInfo.SetValue(refRecord, deserializedAttribute);
								    }
								    else
								    {
									    throw new Exception(string.Format("Cannot import field/property value in {0}.{1}={2}", refId, attribute.Name, attribute.Value));
								    }
							    }
							    else
							    {
								    PropertyInfo propertyInfo = refClassType.GetProperty(attribute.Name);
								    if(propertyInfo != null)
								    {
									    object deserializedAttribute = DeserializeAttribute(attribute.Value, propertyInfo.PropertyType, refId);
									    if(deserializedAttribute != null)
									    {
										    propertyInfo.SetValue(refRecord, deserializedAttribute, null);
									    }
									    else
									    {
										    throw new Exception(string.Format("Cannot import field/property value in {0}.{1}={2}", refId, attribute.Name, attribute.Value));
									    }
								    }
								    else
								    {
									    throw new Exception(string.Format("Invalid ref field/property: {0}.", attribute.Name));
								    }
							    }
						    }

						    // Registered only after all attributes are applied, so a conversion
						    // that throws leaves a new record unregistered, though a reused record
						    // keeps the values set before the failure.
						    AddRef(refClassType, refRecord, refId);
					    }
				    }
			    }
		    }

            // New or replaced records invalidate any lists or dictionaries handed out earlier; the
            // next GetAll or GetDictionary call rebuilds them.
            refsAsLists.Clear();
            refsAsDicts.Clear();

            // Runs only after every record is loaded, so CacheReference can find records
            // regardless of their order in the file. Because a record sits under its class and
            // each ancestor, the method runs once per bucket whose type exposes a public
            // CacheReference. For example, a record of B : A : EntityRef, with the method declared
            // on EntityRef, gets three calls, each with this registry as its only argument.
            foreach (var refType in refs.Keys)
            {
                var method = refType.GetMethod("CacheReference");
                foreach (var refRecord in refs[refType].Values)
                {
                    if (method != null)
                        method.Invoke(refRecord, new object[] { this });
                }
            }
	    }
	
	    /// <summary>
	    /// Recurses up BaseType until it reaches null, so each record also lands under EntityRef
	    /// and object. A later record with the same id replaces the earlier one in every shared
	    /// bucket: A "x" then B "x", both deriving from EntityRef, leaves refs[EntityRef]["x"]
	    /// holding B's record while refs[A]["x"] still holds A's.
	    /// </summary>
	    private void AddRef(Type refClass, EntityRef refEntity, string refId)
	    {
		    if(refClass == null)
		    {
			    return;
		    }
		    if(!refs.ContainsKey(refClass))
		    {
			    refs[refClass] = new Dictionary<string, EntityRef>();
		    }
		    refs[refClass][refId] = refEntity;

		    AddRef(refClass.BaseType, refEntity, refId);
	    }
	
	    /// <summary>
	    /// Separator for List`1 attributes; pieces are not trimmed, so "a, b" yields "a" and " b".
	    /// </summary>
	    static private char[] delimiters = new char[]{','};

        /// <summary>
        /// Converts an attribute string to the destination type, matched by simple type name
        /// (Single, Int32, List`1, String, Boolean, DateTime) or by IsEnum; any other type throws.
        /// Parse failures are rethrown with the refId and the raw text, keeping the original as the
        /// inner exception.
        /// </summary>
        private object DeserializeAttribute(string strAttributeValue, Type dstAttributeType, string refId)
        {
            if (dstAttributeType.Name == "Single")
            {
                // Empty means 0. Commas become dots before invariant parsing, so "1,5" and "1.5"
                // both give 1.5, while "1,000.5" becomes "1.000.5" and fails.
                if (string.IsNullOrEmpty(strAttributeValue))
                    return 0f;
                try
                {
                    return float.Parse(strAttributeValue.Replace(",", "."), CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    throw new Exception("Input string is in wrong format! Expected float!\n\r" +
                                        "refId: " + refId +
                                        ", Input string: " + strAttributeValue, ex);
                }

            }
            if (dstAttributeType.Name == "Int32")
            {
                // Empty means 0; int.Parse reads with the current culture's number format.
                if (string.IsNullOrEmpty(strAttributeValue))
                    return 0;
                try
                {
                    return int.Parse(strAttributeValue);
                }
                catch (Exception ex)
                {
                    throw new Exception("Input string is in wrong format! Expected Int32!\n\r" +
                                        "refId: " + refId +
                                        ", Input string: " + strAttributeValue, ex);
                }

            }
            if (dstAttributeType.Name == "List`1")
            {
                // Every List`1 target gets a List<string>: empty text gives an empty list and
                // "a,b" gives ["a","b"].
                if (string.IsNullOrEmpty(strAttributeValue))
                    return new List<string>();
                return strAttributeValue.Split(delimiters).ToList();

            }
            if (dstAttributeType.Name == "String")
            {
                // Passed through unchanged, empty string included.
                return strAttributeValue;

            }
            if (dstAttributeType.IsEnum)
            {
                // Enums have no default, so empty text is rejected; names are matched
                // case-sensitively.
                if (string.IsNullOrEmpty(strAttributeValue))
                    throw new Exception("Default values for enums are prohibited in configurations, " + refId + ": " +
                                        dstAttributeType.Name + ". ");
                try
                {
                    return Enum.Parse(dstAttributeType, strAttributeValue, false);
                }
                catch (Exception ex)
                {
                    throw new Exception("Input string is in wrong format! Expected existing Enum field!\n\r" +
                                        "refId: " + refId + ", type: " + dstAttributeType.Name +
                                        ", Input string: " + strAttributeValue, ex);
                }

            }
            if (dstAttributeType.Name == "Boolean")
            {
                // Empty means false; otherwise Boolean.Parse accepts "true" or "false" in any
                // case, with surrounding whitespace allowed.
                if (string.IsNullOrEmpty(strAttributeValue))
                {
                    return false;
                }
                try
                {
                    return Boolean.Parse(strAttributeValue);
                }
                catch (Exception ex)
                {
                    throw new Exception("Input string is in wrong format! Expected Boolean!\n\r" +
                                        "refId: " + refId +
                                        ", Input string: " + strAttributeValue, ex);
                }

            }
            if (dstAttributeType.Name == "DateTime")
            {
                // Empty text is rejected; parsing uses the en-US format from the constructor, so
                // numeric dates are read month first.
                if (string.IsNullOrEmpty(strAttributeValue))
                    throw new Exception("Cannot interpret default values for DateTime properties");
                DateTime dateTimeValue;
                if (!DateTime.TryParse(strAttributeValue,
                                       dateTimeFormatInfo, DateTimeStyles.None, out dateTimeValue))
                    throw new Exception("Failed to parse DateTime value for: " + strAttributeValue);
                return dateTimeValue;
            }
            throw new Exception("Unsupported target type in configurations, " + refId + ": " +
                                        dstAttributeType.Name + ". ");
        }

        /// <summary>
        /// Built by ParsePatchingSchedule; null until then.
        /// </summary>
        private PatchingSchedule<Patch> patchingSchedule;
        /// <summary>
        /// Maps each refId to the attribute names overridden for it in any patch, so GetPatch can
        /// reject a lookup before scanning patches. It is keyed by id only, so records of different
        /// classes that share an id also share an entry.
        /// </summary>
        private Dictionary<string, List<string>> evenOverriden;
        private DateTimeFormatInfo dateTimeFormatInfo;

        /// <summary>
        /// Returns the raw converted override value, or null when nothing active applies. The
        /// snapshot is scanned from last to first, so when several ongoing patches override the
        /// same property, the one listed later in the schedule wins.
        /// </summary>
        public object GetPatch(string refId, string propertyName)
        {
            if(ongoingPatches == null || patchingSchedule == null)
            {
                return null;
            }
            if(!evenOverriden.ContainsKey(refId))
            {
                return null;
            }
            if(!evenOverriden[refId].Contains(propertyName))
            {
                return null;
            }
            for (int i = ongoingPatches.Count - 1; i >= 0; --i)
            {
                if (ongoingPatches[i].patchContent.content.ContainsKey(refId))
                {
                    Dictionary<string, object> entityOverride = ongoingPatches[i].patchContent.content[refId];
                    if (entityOverride.ContainsKey(propertyName))
                    {
                        return entityOverride[propertyName];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Override payload of one scheduled patch: refId, then attribute name, then the value
        /// already converted by DeserializeAttribute.
        /// </summary>
        public class Patch
        {
            public Dictionary<string, Dictionary<string, object>> content = new Dictionary<string, Dictionary<string, object>>();
        }

        /// <summary>
        /// Replaces the whole schedule and the override index. Expects a root of patch elements,
        /// each with an optional comma-separated groups attribute, a timings child and a records
        /// child. Each timing needs start and end, and may give period (an exact Timing.Period
        /// name) and every.
        /// </summary>
        public void ParsePatchingSchedule(Stream xmlReferenceOverride)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            patchingSchedule = new PatchingSchedule<Patch>();
            patchingSchedule.patches = new List<PatchingSchedule<Patch>.Patch<Patch>>();
            evenOverriden = new Dictionary<string, List<string>>();

            XmlDocument doc = new XmlDocument();
            doc.Load(XmlReader.Create(xmlReferenceOverride));

            XmlElement root = doc.DocumentElement;

            if (root.HasChildNodes)
            {
                foreach (XmlNode patchNode in root.ChildNodes)
                {
                    PatchingSchedule<Patch>.Patch<Patch> patch = new PatchingSchedule<Patch>.Patch<Patch>();
                    patch.timings = new List<Timing>();

                    patch.patchContent = new Patch();

                    XmlAttribute groupsAttribute = patchNode.Attributes["groups"];
                    if (groupsAttribute != null)
                    {
                        // Not trimmed, so a space after a comma becomes part of the next group
                        // name.
                        patch.groups = groupsAttribute.Value.Split(new char[] { ',' });
                    }
                    else
                    {
                        patch.groups = new string[] { };
                    }

                    XmlNode timingsElement = patchNode.SelectSingleNode("timings");

                    if (timingsElement.HasChildNodes)
                    {
                        foreach (XmlNode timeNode in timingsElement.ChildNodes)
                        {
                            Timing timing = new Timing();

                            XmlAttributeCollection attributes = timeNode.Attributes;
                            XmlAttribute periodAttribute = attributes["period"];
                            XmlAttribute everyAttribute = attributes["every"];
                            XmlAttribute startAttribute = attributes["start"];
                            XmlAttribute endAttribute = attributes["end"];

                            // start and end are read unconditionally and stored as raw strings on
                            // the Timing.
                            timing.strStart = startAttribute.Value;
                            timing.strEnd = endAttribute.Value;

                            if (periodAttribute != null)
                            {
                                timing.period = ((Timing.Period)Enum.Parse(typeof(Timing.Period), periodAttribute.Value, false));
                            }
                            if (everyAttribute != null)
                            {
                                timing.every = everyAttribute.Value;
                            }

                            patch.timings.Add(timing);
                        }
                    }

                    XmlNode recordsNode = patchNode.SelectSingleNode("records");
                    Dictionary<string, Dictionary<string, object>> records = patch.patchContent.content;

                    // handle records, make overrides and store them in the dictionary
                    if (recordsNode.HasChildNodes)
                    {
                        foreach (XmlNode recordNode in recordsNode.ChildNodes)
                        {
                            // Unlike ParseTables, a record without id or refClass is an error here
                            // rather than being skipped.
                            XmlAttributeCollection attributes = recordNode.Attributes;
                            if (attributes["id"] == null)
                            {
                                throw new Exception("'id' should be pointed out for every entity being overriden.");
                            }
                            if (attributes["refClass"] == null)
                            {
                                throw new Exception("'refClass' should be pointed out for every entity being overriden.");
                            }


                            string refId = attributes["id"].Value;
                            string refClass = attributes["refClass"].Value;

                            if (!evenOverriden.ContainsKey(refId))
                            {
                                evenOverriden.Add(refId, new List<string>());
                            }

                            Type refClassType = assembly.GetType("Game." + refClass);
                            Dictionary<string, object> entityOverride = new Dictionary<string, object>();
                            // Every attribute, id and refClass included, is converted against the
                            // target class and stored, so each must name a field or property; any
                            // failure is rethrown with the class, id and attribute name.
                            for (int attrIndex = 0; attrIndex < attributes.Count; ++attrIndex)
                            {
                                XmlNode attribute = attributes.Item(attrIndex);
                                try
                                {
                                    object deserializedAttribute = null;
                                    FieldInfo fieldInfo = refClassType.GetField(attribute.Name);
                                    if (fieldInfo != null)
                                    {
                                        deserializedAttribute = DeserializeAttribute(attribute.Value, fieldInfo.FieldType, refId);
                                    }
                                    else
                                    {
                                        PropertyInfo propertyInfo = refClassType.GetProperty(attribute.Name);
                                        if (propertyInfo != null)
                                        {
                                            deserializedAttribute = DeserializeAttribute(attribute.Value, propertyInfo.PropertyType, refId);
                                        }
                                    }

                                    if (deserializedAttribute != null)
                                    {
                                        entityOverride.Add(attribute.Name, deserializedAttribute);
                                    }
                                    else
                                    {
                                        throw new Exception("Can't find target field/property while applying override of " +
                                            refClass + "." + refId + "." + attribute.Name);
                                    }
                                    if (!evenOverriden[refId].Contains(attribute.Name))
                                    {
                                        evenOverriden[refId].Add(attribute.Name);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Error while importing override record for " + refClass + "." + refId + "." + attribute.Name, ex);
                                }
                            }
                            // Add throws on a second record with the same id inside one patch; the
                            // same id may appear in different patches.
                            records.Add(refId, entityOverride);
                        }
                    }

                    // Patches keep document order, which GetOngoingPatches preserves and the
                    // reverse scans use for precedence.
                    patchingSchedule.patches.Add(patch);
                }
            }
        }

        /// <summary>
        /// Patches active at the last Tick, in schedule order; null when none were active or Tick
        /// has not run.
        /// </summary>
        private List<PatchingSchedule<Patch>.OngoingPatch> ongoingPatches;

        /// <summary>
        /// Must follow ParsePatchingSchedule. Storing an empty result as null lets every reader
        /// skip its work with a single null check.
        /// </summary>
        public void Tick()
        {
            ongoingPatches = patchingSchedule.GetOngoingPatches(Env.playTime.UtcNow);
            if (ongoingPatches.Count == 0)
            {
                ongoingPatches = null;
            }
        }

        /// <summary>
        /// Returns the window of the last-listed active patch that overrides this entity's id, or,
        /// when propertyName is given, that specific property; ends is start plus the span of the
        /// merged timing range.
        /// </summary>
        public PatchState GetPatchStateForEntity(EntityRef entity, string propertyName)
        {
            if(ongoingPatches == null)
            {
                return null;
            }
            string entityId = entity.id;
            for(int i = ongoingPatches.Count - 1; i >= 0; --i)
            {
                PatchingSchedule<Patch>.OngoingPatch ongoingPatch = ongoingPatches[i];
                bool containsThisPatch = ongoingPatch.patchContent.content.ContainsKey(entityId);
                if(propertyName != null)
                {
                    containsThisPatch = containsThisPatch && ongoingPatch.patchContent.content[entityId].ContainsKey(propertyName);
                }
                if(containsThisPatch)
                {
                    return new PatchState()
                    {
                        starts = ongoingPatch.timeRange.start,
                        ends = ongoingPatch.timeRange.start + ongoingPatch.timeRange.span
                    };
                }
            }
            return null;
        }


        /// <summary>
        /// Same window lookup, but matched by exact group name from the patch's groups attribute; a
        /// patch without groups never matches.
        /// </summary>
        public PatchState GetPatchStateForGroup(string group)
        {
            if(ongoingPatches == null)
            {
                return null;
            }
            for (int i = ongoingPatches.Count - 1; i >= 0; --i)
            {
                PatchingSchedule<Patch>.OngoingPatch ongoingPatch = ongoingPatches[i];
                bool containsThisPatch = ongoingPatch.groups.Contains(group);
                if (containsThisPatch)
                {
                    return new PatchState()
                    {
                        starts = ongoingPatch.timeRange.start,
                        ends = ongoingPatch.timeRange.start + ongoingPatch.timeRange.span
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Named "Reference" through the LoggerSingleton base.
        /// </summary>
        private class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                LoggerSingleton<Logger>.SetLoggerName("Reference");
            }
        }
    }
}
