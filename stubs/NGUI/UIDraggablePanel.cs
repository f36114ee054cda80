// Stand-in for NGUI 2.x UIDraggablePanel: a scrollable panel moved by offsets.
using UnityEngine;

/// <summary>A panel whose content scrolls by moving the panel itself.</summary>
[Placeholder]
public class UIDraggablePanel : MonoBehaviour
{
    /// <summary>Moves the panel by the given offset (in its parent's space).</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
    }
}
