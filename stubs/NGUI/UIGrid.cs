// Stand-in for NGUI 2.x UIGrid: lays its children out in a row.
using UnityEngine;

/// <summary>
/// Places its active children in a row, cellWidth apart, on Start and whenever its child count changes.
/// </summary>
[Placeholder]
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    int mLaidOutCount = -1;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (transform.childCount != mLaidOutCount)
        {
            Reposition();
        }
    }

    void Reposition()
    {
        mLaidOutCount = transform.childCount;
        int cell = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(cell * cellWidth, 0f, child.localPosition.z);
            cell++;
        }
    }
}
