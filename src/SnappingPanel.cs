/*
 * When a press on this panel is released, finds which item is nearest the panel's world position
 * and springs the panel to that item.
 */
using UnityEngine;

public class SnappingPanel : MonoBehaviour
{
    public Transform[] Items;

    void OnPress(bool pressed)
    {
        if (!pressed)
        {
            if (Items == null)
            {
                return;
            }

            Vector3 parentPosition = transform.position;

            Transform closestMatch = Items[0];
            float bestDistance = Vector3.Distance(closestMatch.position, parentPosition);
            // The loop starts again at index 0, and the comparison is strict. So on a tie, the
            // earlier item wins.
            for (int i = 0; i < Items.Length; i++)
            {
                float currentDistance = Vector3.Distance(parentPosition, Items[i].position);
                if (currentDistance < bestDistance)
                {
                    bestDistance = currentDistance;
                    closestMatch = Items[i];
                }
            }

            // The spring strength of 8 sets how quickly the panel settles on the chosen item.
            SpringPosition.Begin(gameObject, closestMatch.position, 8f);
        }
    }
}
