// Stand-in for the NGUI UI toolkit's UIAnchor: marks an object anchored to a screen side; moves nothing.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
}
