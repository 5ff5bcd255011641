/*
 * A pickup box that spins, keeps its inner icon facing away from the camera, and finds the
 * ItemCanvas lazily. When a Player-tagged collider enters, the box hides itself and tells every
 * client to hide theirs. It then hands the racer to the canvas for an item and reappears after 10
 * seconds.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemBoxScript : MonoBehaviourPunCallbacks
{
    [HideInInspector]
    public Transform innerIcon;
    [HideInInspector]
    public RacerScript racer;
    [HideInInspector]
    public ItemCanvas canvas;

    // Start is called before the first frame update
    void Start()
    {
        innerIcon = transform.GetChild(0);
    }

    // Update is called once per frame
    void Update()
    {
        transform.RotateAround(transform.position, Vector3.up, 30 * Time.deltaTime);
        innerIcon.LookAt(2 * innerIcon.position - Camera.main.transform.position);
        if (!canvas)
        {
            canvas = FindObjectOfType<ItemCanvas>();
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Player")
        {
            // GetComponentInParent searches the collider's object and then its parents for the
            // RacerScript.
            racer = col.transform.GetComponentInParent<RacerScript>();

            GetComponent<MeshRenderer>().enabled = false;
            GetComponent<Collider>().enabled = false;

            if (photonView)
            {
                if (PhotonNetwork.IsConnected)
                {
                    // RpcTarget.All includes this client, so the local box also runs
                    // ActivateItemBox and starts a second 10 second reset alongside the one below.
                    photonView.RPC("ActivateItemBox", RpcTarget.All);
                }
            }
            
            canvas.ItemPickUp(racer);
            StartCoroutine(BoxReset());
        }
    }

    IEnumerator BoxReset()
    {
        yield return new WaitForSeconds(10);

        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<Collider>().enabled = true;
    }

    [PunRPC]
    public void ActivateItemBox()
    {
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Collider>().enabled = false;

        StartCoroutine(BoxReset());
    }
}
