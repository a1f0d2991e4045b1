/*
 * MonoBehaviour that only holds a Path reference, so a built path can be kept on a scene object.
 */
using UnityEngine;

namespace Racing
{
    class PathDebugger : MonoBehaviour
    {
        public Path path;
    }
}
