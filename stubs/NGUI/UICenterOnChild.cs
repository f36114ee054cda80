// Stand-in for NGUI 2.x UICenterOnChild: springs the draggable panel above it so the nearest child is centred.
using UnityEngine;

/// <summary>
/// Sits on a grid inside a UIDraggablePanel. Recenter finds the active child nearest the view centre (the
/// panel's rest point, the origin of the panel's parent space) and springs the panel to put that child there.
/// </summary>
[Placeholder]
public class UICenterOnChild : MonoBehaviour
{
    public void Recenter()
    {
        Transform panel = transform;
        while (panel != null && panel.GetComponent<UIDraggablePanel>() == null)
        {
            panel = panel.parent;
        }
        if (panel == null)
        {
            return;
        }

        bool found = false;
        Vector3 best = Vector3.zero;
        float bestDistance = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            Vector3 offset = Scale(OffsetInPanel(child, panel), panel.localScale);
            float distance = (panel.localPosition + offset).magnitude;
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = offset;
                found = true;
            }
        }
        if (found)
        {
            SpringPanel.Begin(panel.gameObject, Vector3.zero - best, 8f);
        }
    }

    /// <summary>The child's position in the panel's own space (positions and scales of the chain; no rotation).</summary>
    static Vector3 OffsetInPanel(Transform child, Transform panel)
    {
        Vector3 p = child.localPosition;
        for (Transform a = child.parent; a != null && a != panel; a = a.parent)
        {
            p = Scale(p, a.localScale) + a.localPosition;
        }
        return p;
    }

    static Vector3 Scale(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }
}
