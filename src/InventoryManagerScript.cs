using Photon.Pun;
using UnityEngine;

public class InventoryManagerScript : MonoBehaviour
{
    public GameObject activeItem;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The return value is ignored, so this line has no effect.
        Input.GetKeyDown(KeyCode.Space);
    }
}
