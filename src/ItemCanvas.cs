using UnityEngine;

/// <summary>
/// Hands out items from the item boxes, one at a time to each racer.
/// </summary>
public class ItemCanvas : MonoBehaviour
{
    public bool itemActivated;

    RacerScript holder;

    void Update()
    {
        // The item's script sets itemActivated when it is used, which frees the holder for the next box.
        if (itemActivated)
        {
            itemActivated = false;
            if (holder)
            {
                holder.hasItem = false;
            }
            holder = null;
        }
    }

    /// <summary>
    /// A racer who holds nothing gets one of the three items at random: 0 rocket, 1 fake item box, 2 boost.
    /// </summary>
    public void ItemPickUp(RacerScript racer)
    {
        if (racer.hasItem)
        {
            return;
        }
        racer.SetActiveItem(Random.Range(0, 3));
        racer.hasItem = true;
        holder = racer;
    }
}
