/*
 * Collects the path's editor nodes in order for PathBuilder. Every PathEditor in this object's
 * hierarchy, including this one, acts as a folder. Folders are sorted by name, and within each
 * folder the direct children that carry a PathNodeEditor are sorted by name and appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Racing
{
    public class PathEditor : MonoBehaviour
    {
        public Vector3 GetNodePositionForOpponentIndex(PathNodeEditor node, int oppIndex)
        {
            // Opponent 0 is moved one unit along the node's local forward axis and any other index
            // one unit back; the offset is turned into world space using the node's rotation and
            // scale.
            Vector3 shift = (oppIndex == 0 ? Vector3.forward : -Vector3.forward) * 1.0f;

            return node.transform.position + node.transform.localToWorldMatrix.MultiplyVector(shift);
        }

        public List<PathNodeEditor> GetPath()
        {
            List<PathNodeEditor> result = new List<PathNodeEditor>();

            List<PathEditor> trajectoryNodesFolders = transform.GetComponentsInChildren<PathEditor>().ToList();
            // Names compare as text, so "Node10" sorts before "Node2"; zero-padded names keep the
            // intended order.
            trajectoryNodesFolders.Sort(delegate(PathEditor i1, PathEditor i2) { return string.Compare(i1.name, i2.name); });
            
            for (int i = 0; i < trajectoryNodesFolders.Count(); ++i)
            {
                Transform nodesFolder = trajectoryNodesFolders[i].transform;
                List<PathNodeEditor> children = new List<PathNodeEditor>();

                // Only direct children are read, so nodes nested deeper inside a folder are
                // skipped.
                for (int j = 0; j < nodesFolder.GetChildCount(); ++j)
                {
                    Transform node = nodesFolder.GetChild(j);
                    PathNodeEditor comp = node.GetComponent<PathNodeEditor>();

                    if (comp != null)
                    {
                        children.Add(comp);
                    }
                }

                children.Sort(delegate(PathNodeEditor i1, PathNodeEditor i2) { return string.Compare(i1.name, i2.name); });

                result.AddCollection(children);
            }

            return result;
        }
    }
}
