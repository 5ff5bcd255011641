/*
 * One script serves both as the launcher on a racer (racer set) and as the flying rocket (racer
 * unset), whose parent object is what moves. Pressing Shift spawns a rocket at the kart, turns its
 * child to the kart's heading, arms it after 0.5 seconds and clears the racer's item. On each
 * physics step, the rocket bounces off hitMask surfaces ahead of it, sits one unit above the track
 * along the track normal, and advances 1.5 units. A Player-tagged hit on a kart owned by this
 * client spins and slows that kart. A rocket that hits nothing destroys itself about 7.5 seconds
 * after spawning.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ForwardRocketScript : MonoBehaviourPunCallbacks
{
    public RacerScript racer;
    public GameObject rocket;
    public GameObject explosion;
    public bool rocketActive;
    public bool called;

    private Vector3 velocity = Vector3.zero;
    public LayerMask hitMask;
    public LayerMask trackMask;

    private Vector3 checkPoint;

    void Start()
    {
        if (!racer)
        {
            StartCoroutine(DestroySelf());
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (racer)
        {
            if ((Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)))
            {
                if (!called)
                {
                    called = true;
                    racer.itemCanvas.itemActivated = true;
                    StartCoroutine(LaunchRocket());
                }
            }
        }
    }

    private void FixedUpdate()
    {
        if (!racer)
        {
            RaycastHit forwardCheck;
            // The hit is tested through its transform rather than the bool return; a miss leaves
            // the transform null.
            Physics.Raycast(transform.position, transform.forward, out forwardCheck, 1.5f, hitMask);
            if(forwardCheck.transform)
            {
                // Reflect mirrors the heading about the surface normal, so a rocket flying
                // straight into a wall turns back the way it came.
                transform.forward = Vector3.Reflect(transform.forward, forwardCheck.normal);
            }

            RaycastHit checkGround;
            // The ray starts one unit up along world y and runs down the rocket's own up axis with
            // unlimited range on trackMask.
            Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1, transform.position.z), -transform.up, out checkGround, Mathf.Infinity, trackMask);
            if (checkGround.transform)
            {
                transform.parent.up = checkGround.normal;
                // Keeps the parent one unit above the hit point along the track normal.
                transform.parent.position = checkGround.point + transform.parent.up;
            }

            // Moves a fixed 1.5 units per physics step; at Unity's default of 50 steps a second,
            // that is 75 units per second.
            transform.parent.position += transform.forward * 1.5f;
            checkPoint = transform.position + transform.forward;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if(rocketActive)
        {
            if(col.tag != "Player")
            {
                return;
            }

            if (col.transform.parent.GetChild(1).GetComponent<KartController>())
            {
                if (PhotonNetwork.IsConnected)
                {
                    if (!col.transform.parent.GetChild(1).GetComponent<KartController>().photonView.IsMine)
                    {
                        return;
                    }
                }
                if (explosion)
                {
                    // The explosion is parented to the hit collider, so it moves with the kart.
                    Instantiate(explosion, col.transform).transform.position = col.transform.position;
                }
                StartCoroutine(RocketHit(col.transform.parent.GetChild(1).GetComponent<KartController>()));
            }
            else if (col.transform.GetComponent<ForwardRocketScript>())
            {
                if (!col.transform.parent.GetComponentInChildren<KartController>() || !col.GetComponentInChildren<KartController>())
                {
                    Destroy(transform.parent.gameObject);
                }
            } 
        }
    }

    IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(.5f);
        rocketActive = true;
        yield return new WaitForSeconds(7);
        // A rocket that hit a kart has cleared rocketActive, and its own hit coroutine destroys it
        // instead.
        if (!rocketActive)
        {
            yield break;
        }
        Destroy(transform.parent.gameObject);
    }

    IEnumerator LaunchRocket()
    {
        if (PhotonNetwork.IsConnected)
        {
            GameObject forwardRocket = PhotonNetwork.Instantiate("Bounce Rocket", racer.kart.transform.position, Quaternion.identity);
            // The child holds the heading, because FixedUpdate moves the parent along the child's
            // forward.
            forwardRocket.transform.GetChild(0).rotation = racer.kart.transform.rotation;
            yield return new WaitForSeconds(.5f);
            forwardRocket.GetComponentInChildren<ForwardRocketScript>().rocketActive = true;
        }
        else
        {
            GameObject forwardRocket = Instantiate(rocket, racer.kart.transform.position, Quaternion.identity);
            forwardRocket.transform.GetChild(0).rotation = racer.kart.transform.rotation;
            yield return new WaitForSeconds(.5f);
            forwardRocket.GetComponentInChildren<ForwardRocketScript>().rocketActive = true;
        }
        called = false;
        racer.SetActiveItem(-1);
    }

    IEnumerator RocketHit(KartController kart)
    {
        rocketActive = false;

        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Collider>().enabled = false;

        if (PhotonNetwork.IsConnected)
        {
            // Other clients hide their copy and destroy it after 1.5 seconds.
            photonView.RPC("RocketCall", RpcTarget.Others);
        }

        var rb = kart.transform.parent.Find("Collider").GetComponent<Rigidbody>();
        rb.drag = 5;

        BoostRocketScript boost = kart.transform.parent.GetComponent<BoostRocketScript>();
        // Stopping the boost keeps it from restoring acceleration 120 mid-spin. called is reset
        // here because the stopped coroutine never clears it.
        boost.CullBoost();
        boost.called = false;
        kart.acceleration = 10;

        GameObject kartModel = kart.transform.GetChild(0).GetChild(0).Find("PlaceHolder").GetChild(0).gameObject;
        float timer = 0;

        while (timer < 1.5f)
        {
            // Two full turns over 1.5 seconds; at timer 0.375, t is 180 and the yaw is 90.
            float t = 720 * (timer / 1.5f);
            kartModel.transform.localRotation = Quaternion.Euler(new Vector3(0, -90 + t, 0));
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        kartModel.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));

        kart.acceleration = 120;
        rb.drag = 2;

        // The whole parent is destroyed, since the parent is the object that moves.
        Destroy(transform.parent.gameObject);
    }

    [PunRPC]
    public void RocketCall()
    {
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
        StartCoroutine(WaitToDelete());
    }

    IEnumerator WaitToDelete()
    {
        yield return new WaitForSeconds(1.5f);
        Destroy(gameObject);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Draws one unit of the current heading in the scene view.
        Gizmos.DrawLine(transform.position, transform.position + transform.forward);
    }
}
