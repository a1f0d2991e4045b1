/*
 * Holds inspector-editable settings for an entity gizmo: visibility, scale, accuracy, colour,
 * orientation drawing, lift and a label together with where the label text comes from.
 */
using UnityEngine;

[AddComponentMenu("EpicHeroes/Entities/EntityGizmo")]
public class EntityGizmo : MonoBehaviour
{
    public bool Visible = true;
    public float GizmoScale = 1;
    public float Accuracy = 20;
    public Color GizmoColor = Color.white;

    public bool DrawOrientation = false;

    public string label = null;

    public enum LabelSource
    {
        None,
        Specified,
        ObjectName,
        Parent
    }

    public LabelSource labelSource;

    public float liftUp;

    public bool UseThisColor;

    private GUIStyle frontLabelStyle;

    private bool styleInited = false;
}
