/*
 * Links a racer to its kart, its three item scripts and the scene's ItemCanvas. ExecuteAlways
 * makes the canvas lookup run in the editor too.
 */
using Photon.Pun;
using UnityEngine;

[ExecuteAlways]
public class RacerScript : MonoBehaviour
{
    public KartController kart;
    public ForwardRocketScript rocket;
    public FakeItemBoxScript fakeItem;
    public BoostRocketScript boost;
    public ItemCanvas itemCanvas;
    public bool hasItem;

    // Start is called before the first frame update
    void Start()
    {
        itemCanvas = FindObjectOfType<ItemCanvas>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!itemCanvas)
        {
            itemCanvas = FindObjectOfType<ItemCanvas>();
            return;
        }
    }

    /// <summary>
    /// 0, 1 and 2 enable the rocket, fake item box and boost scripts. Any other number, such as the
    /// -1 the item scripts pass once used, disables all three. Enabling one leaves the others as
    /// they were.
    /// </summary>
    public void SetActiveItem(int itemNum)
    {
        if(itemNum == 0)
        {
            rocket.enabled = true;
        }
        else if(itemNum == 1)
        {
            fakeItem.enabled = true;
        }
        else if(itemNum == 2)
        {
            boost.enabled = true;
        }
        else 
        {
            rocket.enabled = false;
            fakeItem.enabled = false;
            boost.enabled = false;
        }
    }   
}
