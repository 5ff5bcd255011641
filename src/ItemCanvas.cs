using UnityEngine;

/// <summary>
/// Hands out items from the item boxes to this client's own racer, one at a time.
/// </summary>
public class ItemCanvas : MonoBehaviour
{
    public bool itemActivated;

    RacerScript holder;

    void Update()
    {
        // The item's script sets itemActivated when it is used. The holder is free for the next box once
        // SetActiveItem(-1) has switched its item off again, at the end of every item.
        if (itemActivated && holder && !holder.rocket.enabled && !holder.fakeItem.enabled && !holder.boost.enabled)
        {
            itemActivated = false;
            holder.hasItem = false;
            holder = null;
        }
    }

    /// <summary>
    /// This client's racer, when it holds nothing, gets one of the three items at random: 0 rocket, 1 fake item
    /// box, 2 boost. Another client's kart gets its item on that client.
    /// </summary>
    public void ItemPickUp(RacerScript racer)
    {
        if (racer.hasItem || !racer.kart.photonView.IsMine)
        {
            return;
        }
        racer.SetActiveItem(Random.Range(0, 3));
        racer.hasItem = true;
        holder = racer;
    }
}
