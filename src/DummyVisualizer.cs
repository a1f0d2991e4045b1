/*
 * Draws an editor gizmo cube at the object's position, sized by its local scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DummyVisualizer : MonoBehaviour
{
    public void OnDrawGizmos()
    {
        Gizmos.DrawCube(transform.position, transform.localScale);
    }
}
