/*
 * Scene component marking one path node. It carries flags and a vehicle angle set in the
 * inspector, receives the built TrajectoryNode back, and collects one attribute from every
 * PathNodeAttributeEditor on the same object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Game;

namespace Racing
{
    public abstract class PathNodeAttributeEditor : MonoBehaviour
    {
        public abstract TrajectoryNodeAttribute GetAttribute();
    }

    public class PathNodeEditor : MonoBehaviour
    {
        public List<PathFlag> Flags = new List<PathFlag>();
        public float VehicleAngle = 0.0f;

        /// <summary>
        /// Written by PathBuilder at build time rather than edited by hand.
        /// </summary>
        [HideInInspector]
        public TrajectoryNode Node;

        private GUIStyle frontLabelStyle;

        private bool styleInited = false;

        public List<TrajectoryNodeAttribute> GetAttributes()
        {
            List<TrajectoryNodeAttribute> result = new List<TrajectoryNodeAttribute>();

            PathNodeAttributeEditor[] attributes = GetComponents<PathNodeAttributeEditor>();

            foreach (var ed in attributes)
            {
                result.Add(ed.GetAttribute());

            }

            // An empty list is returned as null, so callers must check for null rather than for an
            // empty list.
            return result.Count == 0 ? null : result;
        }
    }
}
