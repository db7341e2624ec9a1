/*
 * Shifts every child sprite's sorting order by the offset times 11, and a revert call negates the
 * offset to undo the shift.
 */
using UnityEngine;

public class SpriteOrdering : MonoBehaviour
{
    private int LayersCount = 11;

    public int OrderInLayerOffset;
    private int DefaultOrder;

    private SpriteRenderer[] SRs;


    public void ChangeOrder(bool isOpponent, bool revert = false)
    {
        if (!isOpponent && !revert)
        {
            // The player's own object always uses offset 6; its configured offset is saved here
            // and restored after the revert call.
            DefaultOrder = OrderInLayerOffset;
            OrderInLayerOffset = 6;
        }
        if (revert)
        {
            OrderInLayerOffset *= -1;
        }
        else
        {
            OrderInLayerOffset = Mathf.Abs(OrderInLayerOffset);
        }

        SRs = GetComponentsInChildren<SpriteRenderer>(true);

        foreach (SpriteRenderer sr in SRs)
            sr.sortingOrder += OrderInLayerOffset * LayersCount;

        if (!isOpponent && revert)
        {
            OrderInLayerOffset = DefaultOrder;
        }
    }
}
