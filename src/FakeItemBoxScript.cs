/*
 * One script plays two roles. On a racer (racer set) it waits for Shift and drops a mine; on the
 * dropped mine (racer unset) it spins, arms after half a second and handles hits. The dropper
 * spawns the mine by prefab name over Photon, or locally from the mine field. It then arms the
 * mine and clears called and the racer's active item. A hit on the client owning the kart stops
 * any boost and slows and spins the kart for 1.5 seconds. It also tells other clients to hide
 * their copy, then destroys the mine.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FakeItemBoxScript : MonoBehaviourPunCallbacks
{
    public RacerScript racer;
    public GameObject mine;

    public bool mineActive;

    public bool called;

    private void Start()
    {
        if(!racer)
        {
            StartCoroutine(DelayActivation());
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(racer)
        {
            if ((Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)) && !called)
            {
                called = true;
                racer.itemCanvas.itemActivated = true;
                StartCoroutine(ActivateMine());
            }
        }
        else 
        {
            transform.RotateAround(transform.position, Vector3.right, 30 * Time.deltaTime);
            // 2p - c is the camera position mirrored through the child, so the child's forward
            // points straight away from the camera, with Vector3.down as its up hint.
            transform.GetChild(0).LookAt(2 * transform.GetChild(0).position - Camera.main.transform.position, Vector3.down);
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (mineActive)
        {
            // The collider's parent must have at least two children; a KartController on the
            // second one marks the collider as a kart.
            if (col.transform.parent.GetChild(1).GetComponent<KartController>())
            {
                if (PhotonNetwork.IsConnected)
                {
                    // Only the client that owns the kart applies the hit, so the hit runs once
                    // across the network.
                    if (!col.transform.parent.GetChild(1).GetComponent<KartController>().photonView.IsMine)
                    {
                        return;
                    }
                }
                StartCoroutine(MineHit(col.transform.parent.GetChild(1).GetComponent<KartController>()));
            }
        }
    }

    IEnumerator ActivateMine()
    {
        if (PhotonNetwork.IsConnected)
        {
            // Spawns the mine 0.75 units above the kart along its surface normal.
            GameObject rocketMine = PhotonNetwork.Instantiate("Fake Item Box", racer.kart.transform.position + (racer.kart.kartNormal.up * 0.75f), mine.transform.rotation);
            yield return new WaitForSeconds(.5f);
            rocketMine.GetComponent<FakeItemBoxScript>().mineActive = true;
        }
        else
        {
            GameObject rocketMine = Instantiate(mine, racer.kart.transform.position + (racer.kart.kartNormal.up * 0.75f), mine.transform.rotation);
            yield return new WaitForSeconds(.5f);
            rocketMine.GetComponent<FakeItemBoxScript>().mineActive = true;
        }
        called = false;
        racer.SetActiveItem(-1);
    }

    IEnumerator MineHit(KartController kart)
    {
        // Cleared first, along with the collider, so further triggers during the 1.5 second spin
        // start no second hit.
        mineActive = false;

        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);
        if (PhotonNetwork.IsConnected)
        {
            // Hides the mine on the other clients. This copy hides itself above and is destroyed
            // at the end of the hit.
            photonView.RPC("DeactivationCall", RpcTarget.Others);
        }

        var rb = kart.transform.parent.Find("Collider").GetComponent<Rigidbody>();
        rb.drag = 5;

        BoostRocketScript boost = kart.transform.parent.GetComponent<BoostRocketScript>();
        // Stopping the boost keeps it from restoring acceleration 120 mid-spin. called is reset by
        // hand because the stopped coroutine never reaches that step.
        boost.CullBoost(); 
        boost.called = false;
        kart.acceleration = 10;

        kart.transform.GetChild(0).GetChild(0).DOPunchPosition(transform.up * .3f, .3f, 5, 1);

        GameObject kartModel = kart.transform.GetChild(0).GetChild(0).Find("PlaceHolder").GetChild(0).gameObject;
        float timer = 0;

        while (timer < 1.5f)
        {
            // t runs from 0 to 720 over 1.5 seconds, which is two full turns. For example, at
            // timer 0.75, t is 360 and the yaw is 270.
            float t = 720 * (timer / 1.5f);
            kartModel.transform.localRotation = Quaternion.Euler(new Vector3(0, -90 + t, 0));
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Snaps back to -90, since the last frame usually ends short of exactly 720.
        kartModel.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));

        kart.transform.DOComplete();
        kart.acceleration = 120;
        rb.drag = 2;

        Destroy(gameObject);
        yield return null;
    }

    [PunRPC]
    public void DeactivationCall()
    {
        mineActive = false;

        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);
        // Remote copies are destroyed 1.5 seconds later, which matches the length of the spin.
        StartCoroutine(WaitToDelete());
    }

    IEnumerator WaitToDelete()
    {
        yield return new WaitForSeconds(1.5f);
        Destroy(gameObject);
    }


    IEnumerator DelayActivation()
    {
        yield return new WaitForSeconds(.5f);
        mineActive = true;
    }
}
