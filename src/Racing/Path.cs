/*
 * Serializable holder for a path's trajectories, which PathBuilder fills with one per side.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Racing
{
    [Serializable]
    public class Path
    {
        public List<Trajectory> trajectories = new List<Trajectory>();
    }
}
