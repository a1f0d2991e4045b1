/*
 * Builds a runtime Path from the editor nodes under a PathEditor. Two trajectories are made from
 * the same node list, shifted by half the vehicle spacing to each side. Each trajectory is
 * subdivided three times, then per-trajectory and shared distances are computed. Finally, time
 * scales are set for zones that lie between TIME_ADJUST_START and TIME_ADJUST_END flags.
 * Subdivision replaces each trajectory with a new one but reuses the original node objects, so the
 * distance passes work on the final node set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Racing
{
    public static class PathBuilder
    {
        public static Path BuildPathByConfiguration(PathEditor cfg, float distanceBetweenVehicles)
        {
            Path path = new Path();

            // The left trajectory gets a positive shift and the right a negative one; a spacing of
            // 2 passes shifts of 1 and -1 to each node.
            Trajectory leftTrajectory = BuildTrajectory(cfg, distanceBetweenVehicles/2);
            Trajectory rightTrajectory = BuildTrajectory(cfg, -distanceBetweenVehicles/2);

            path.trajectories.Add(leftTrajectory);
            path.trajectories.Add(rightTrajectory);

            // Each pass puts a midpoint node into every segment, so n nodes become 2n-1; three
            // passes turn 5 nodes into 9, then 17, then 33.
            Tesselate(path);
            Tesselate(path);
            Tesselate(path);

            // Distances need the final node positions, so they are computed after all subdivision
            // passes; BuildMainMilestones pairs nodes by index across the two trajectories.
            BuildMilestones(path);
            BuildMainMilestones(path);

            AdjustTimeScales(path);

            return path;
        }

        /// <summary>
        /// Turns the ordered editor nodes into one trajectory node each and links consecutive nodes
        /// with segments; an empty node list gives an empty trajectory, and a single node gives no
        /// segments.
        /// </summary>
        private static Trajectory BuildTrajectory(PathEditor cfg, float pathShift)
        {
            List<PathNodeEditor> nodes = cfg.GetPath();

            Trajectory trajectory = new Trajectory();

            for (int index = 0; index < nodes.Count; ++index)
            {
                bool isFirst = (index == 0);
                bool isLast = (index == nodes.Count - 1);

                TrajectoryNode node = new TrajectoryNode(index, nodes[index], pathShift);
                trajectory.nodes.Add(node);

                if (!isFirst)
                {
                    TrajectoryNode prevNode = trajectory.nodes[index - 1];
                    TrajectoryNode currentNode = node;

                    // The segment index is the current segment count, so segments are numbered 0
                    // to n-2 in order.
                    trajectory.segments.Add(new TrajectorySegment(trajectory.segments.Count, prevNode, currentNode));
                }

                // Both trajectory builds write this field, so after BuildPathByConfiguration each
                // editor node holds the node of the second (right) trajectory.
                nodes[index].Node = node;
            }

            return trajectory;
        }

        /// <summary>
        /// Each segment node1→node2 becomes node1→mid→node2. The midpoint is cloned from node1,
        /// with the two nodes' average vehicle angle and a half-way rotation.
        /// </summary>
        private static void Tesselate(Path path)
        {
            for (int i = 0; i < path.trajectories.Count; ++i)
            {
                Trajectory newTrajectory = new Trajectory();

                int nodeCounter = 0;

                bool tesselate = false;

                for (int j = 0; j < path.trajectories[i].segments.Count; ++j)
                {
                    TrajectorySegment seg = path.trajectories[i].segments[j];

                    // Zone flags are read from each segment's start node. A start flag turns
                    // curved placement on for this segment and the ones after it. An end flag,
                    // checked second, turns it off from that same segment, so a node carrying both
                    // flags leaves it off.
                    if (seg.nodes[0].flags.Contains(PathFlag.TIME_ADJUST_START))
                    {
                        tesselate = true;
                    }

                    if (seg.nodes[0].flags.Contains(PathFlag.TIME_ADJUST_END))
                    {
                        tesselate = false;
                    }

                    TrajectoryNode node1 = seg.nodes[0];
                    TrajectoryNode node2 = seg.nodes[1];

                    TrajectoryNode newNode = node1.CloneForTesselation();
                    newNode.vehicleAngle = (node1.vehicleAngle + node2.vehicleAngle) / 2f;
                    newNode.rotation = Quaternion.Lerp(node1.rotation, node2.rotation, 0.5f);

                    // The first and last segments lack a neighbour on one side, so they always use
                    // the plain midpoint.
                    if (tesselate && (j > 0) && (j < path.trajectories[i].segments.Count-1))
                    {
                        Vector3 pos = TesselateSegment(path.trajectories[i].segments[j - 1], path.trajectories[i].segments[j], path.trajectories[i].segments[j + 1]);
                        // Vector3.zero is the no-intersection signal from TesselateSegment, so a
                        // real result exactly at the origin also falls back to the midpoint.
                        if (pos != Vector3.zero)
                        {
                            newNode.position = pos;
                        }
                        else
                        {
                            newNode.position = (node1.position + node2.position) / 2f;
                        }
                    }
                    else
                    {
                        newNode.position = (node1.position + node2.position) / 2f;
                    }

                    // Indices are renumbered as nodes are emitted. A segment's node2 is added as
                    // node1 of the next segment, so only the last segment adds its end node.
                    node1.index = nodeCounter++;
                    newTrajectory.nodes.Add(node1);

                    newNode.index = nodeCounter++;
                    newTrajectory.nodes.Add(newNode);

                    if (j == (path.trajectories[i].segments.Count-1))
                    {
                        node2.index = nodeCounter++;
                        newTrajectory.nodes.Add(node2);
                    }

                    // Midpoints get this flag so they can be told apart from nodes placed in the
                    // editor.
                    newNode.flags.Add(PathFlag.INTERNAL_NODE);

                    newTrajectory.segments.Add(new TrajectorySegment(newTrajectory.segments.Count, node1, newNode));
                    newTrajectory.segments.Add(new TrajectorySegment(newTrajectory.segments.Count, newNode, node2));
                }

                // The loop only reads trajectory i, so replacing it here does not affect the other
                // trajectories.
                path.trajectories[i] = newTrajectory;
            }
        }

        /// <summary>
        /// Seen from above (x, z), this moves the middle segment's midpoint a quarter of the way
        /// toward the point where the lines through its two neighbours cross; height stays at the
        /// midpoint's height. For example, midpoint (0,0,0) and crossing (4,2) give (1,0,0.5). It
        /// returns Vector3.zero for a NaN intersection, and the plain midpoint when the shift would
        /// exceed half the middle segment's length.
        /// </summary>
        private static Vector3 TesselateSegment(TrajectorySegment segLeft, TrajectorySegment segMiddle, TrajectorySegment segRight)
        {
            var l1 = new Segment2(CutY(segLeft.nodes[0].position), CutY(segLeft.nodes[1].position));
            var l2 = new Segment2(CutY(segRight.nodes[0].position), CutY(segRight.nodes[1].position));

            var line1 = l1.GetLine();
            var line2 = l2.GetLine();

            var point = Line2.GetLines2Intersection(line1, line2);

            // NaN coordinates mean no usable intersection, and the caller then uses the plain
            // midpoint.
            if (float.IsNaN(point.x) || float.IsNaN(point.y))
                return Vector3.zero;

            Vector3 newPos = (segMiddle.nodes[0].position + segMiddle.nodes[1].position)/2;
            newPos.x += (point.x - newPos.x)/4;
            // The 2D point's y holds world z, because CutY maps (x, z) to (x, y).
            newPos.z += (point.y - newPos.z)/4;

            Vector3 default_newPos = (segMiddle.nodes[0].position + segMiddle.nodes[1].position) / 2;

            // if the offset is > lengthsOfTheSegment/2 
            // let's use the old algorithm
            if ((newPos - default_newPos).magnitude > (segMiddle.length * 0.5f))
                return default_newPos;

            return newPos;
        }

        private static Vector2 CutY(Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }

        /// <summary>
        /// Gives both trajectories one shared distance per node index, measured in XZ along the
        /// centre line between paired nodes. Centres (0,0), (3,4) and (3,10) give 0, 5 and 11.
        /// Because t2 is indexed with t1's count, both trajectories need equal node counts.
        /// </summary>
        private static void BuildMainMilestones(Path path)
        {
            Trajectory t1 = path.trajectories[0];
            Trajectory t2 = path.trajectories[1];

            if (t1.nodes.Count != t2.nodes.Count)
            {
            }

            float milestone = 0;
            Vector3 lastpos = Vector3.zero;

            for (int i = 0; i < t1.nodes.Count; ++i)
            {
                TrajectoryNode node1 = t1.nodes[i];
                TrajectoryNode node2 = t2.nodes[i];

                Vector3 pos = node1.position + (node2.position - node1.position) / 2;

                if (i > 0)
                {
                    milestone += Utils.GetDistanceXZ(pos, lastpos);
                }

                lastpos = pos;

                node1.unifiedMilestone = milestone;
                node2.unifiedMilestone = milestone;
            }
        }

        /// <summary>
        /// Running XZ distance from the first node, computed per trajectory, so the left and right
        /// lanes each get their own lengths.
        /// </summary>
        private static void BuildMilestones(Path path)
        {
            for (int i = 0; i < path.trajectories.Count; ++i)
            {
                path.trajectories[i].nodes[0].milestone = 0;
                float trajectoryMilestone = 0;

                for (int j = 0; j < path.trajectories[i].nodes.Count; ++j)
                {
                    TrajectoryNode node = path.trajectories[i].nodes[j];

                    if (j > 0)
                    {
                        TrajectoryNode prevNode = path.trajectories[i].nodes[j - 1];

                        trajectoryMilestone += Utils.GetDistanceXZ(prevNode.position, node.position);
                        node.milestone = trajectoryMilestone;
                    }
                }
            }
        }

        /// <summary>
        /// Finds zones from the first trajectory's flags, taking each node from TIME_ADJUST_START
        /// through TIME_ADJUST_END inclusive, and copies the node at the same index from every
        /// trajectory into the zone. A start flag with no later end flag is never added to the
        /// list. Each zone trajectory then gets a time factor equal to its length over the zone's
        /// shortest length.
        /// </summary>
        private static void AdjustTimeScales(Path path)
        {
            List<TimeScaleZone> zones  = new List<TimeScaleZone>();
            Trajectory zone = new Trajectory();

            Trajectory dummy = path.trajectories[0];    // any one should be ok, since TESSELATE pass is done by the time this method is called
            List<TrajectoryNode> nodes = dummy.nodes;

            bool isInZone = false;
            TimeScaleZone currentZone = null;
            for (int i = 0; i < nodes.Count; ++i)
            {
                TrajectoryNode node = nodes[i];

                if (node.flags.Contains(PathFlag.TIME_ADJUST_START))
                {
                    isInZone = true;
                    currentZone = new TimeScaleZone(path.trajectories.Count);
                }

                if (isInZone)
                {
                    for (int k = 0; k < currentZone.TrajectoryCount; k ++)
                    {
                        currentZone.AppendNodeToTrajectory(k, path.trajectories[k].nodes[i] );
                    }
                    
                }

                if (node.flags.Contains(PathFlag.TIME_ADJUST_END))
                {
                    isInZone = false;
                    zones.Add(currentZone);
                }
            }

            for (int i = 0; i < zones.Count; ++i)
            {
                TimeScaleZone z = zones[i];
                float shortestTrajectoryLength = z.GetShortestTrajectoryLength();

                for (int j = 0; j < z.TrajectoryCount; ++j)
                {
                    Trajectory traj = z.GetTrajectory(j);

                    // The shortest trajectory in a zone gets exactly 1 and longer ones get more;
                    // for example, lengths 10 and 12 give 1.0 and 1.2.
                    float timeFactor = (traj.GetMilestoneLength() / shortestTrajectoryLength);

                    z.SetTimeScaleForTrajectory(j, timeFactor);
                }
            }
        }
    }
}
