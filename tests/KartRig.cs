using System.Linq;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// The kart as the item scripts find it, with the item canvas and the main camera of the race scene.
/// </summary>
public class KartRig
{
    public RacerScript racer;
    public KartController kart;
    public BoxCollider collider;
    public Rigidbody body;
    public Transform model;
    public ForwardRocketScript flyingRocket;

    public KartRig(string name, Vector3 position)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        root.transform.position = position;
        collider = Part("Collider", root.transform).AddComponent<BoxCollider>();
        collider.tag = "Player";
        body = collider.gameObject.AddComponent<Rigidbody>();
        body.drag = 2;
        kart = Part("Kart", root.transform).AddComponent<KartController>();
        kart.gameObject.AddComponent<PhotonView>();
        kart.kartNormal = Part("Normal", kart.transform).transform;
        GameObject placeHolder = Part("PlaceHolder", Part("Model", kart.kartNormal).transform);
        model = Part("Body", placeHolder.transform).transform;
        kart.speedBlur = Part("Speed Blur", kart.transform);
        kart.speedBlur.SetActive(false);

        racer = root.AddComponent<RacerScript>();
        racer.kart = kart;
        racer.boost = root.AddComponent<BoostRocketScript>();
        racer.fakeItem = root.AddComponent<FakeItemBoxScript>();
        racer.rocket = root.AddComponent<ForwardRocketScript>();
        racer.boost.racer = racer.fakeItem.racer = racer.rocket.racer = racer;
        racer.boost.enabled = racer.fakeItem.enabled = racer.rocket.enabled = false;
        racer.fakeItem.mine = Host.CreatePrefab("Fake Item Box");
        Trigger(racer.fakeItem.mine).AddComponent<FakeItemBoxScript>();
        racer.rocket.rocket = Host.CreatePrefab("Bounce Rocket");
        flyingRocket = Trigger(Part("Rocket", racer.rocket.rocket.transform)).AddComponent<ForwardRocketScript>();
        flyingRocket.explosion = Host.CreatePrefab("Explosion");
        flyingRocket.explosion.AddComponent<Explosion>();
        root.SetActive(true);
    }

    /// <summary>
    /// The items the racer holds now.
    /// </summary>
    public Behaviour[] Held => new Behaviour[] { racer.rocket, racer.fakeItem, racer.boost }.Where(item => item.enabled).ToArray();

    /// <summary>
    /// Makes the mine and the rocket Photon prefabs, each with a view beside its script, for the items used in a room.
    /// </summary>
    public void InRoom()
    {
        racer.fakeItem.mine.AddComponent<PhotonView>();
        flyingRocket.gameObject.AddComponent<PhotonView>();
        Host.AddResource(racer.fakeItem.mine.name, racer.fakeItem.mine);
        Host.AddResource(racer.rocket.rocket.name, racer.rocket.rocket);
    }

    /// <summary>
    /// Gives the racer that item, lets it start, and presses Shift for the next frame.
    /// </summary>
    public void UseItem(int item)
    {
        racer.SetActiveItem(item);
        Host.Frame();
        Host.PressKey(KeyCode.LeftShift);
    }

    /// <summary>
    /// The race scene around the karts: the item canvas and the main camera.
    /// </summary>
    public static ItemCanvas RaceScene()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        return new GameObject("Item Canvas").AddComponent<ItemCanvas>();
    }

    public static ItemBoxScript ItemBox() => Trigger(new GameObject("Item Box")).AddComponent<ItemBoxScript>();

    /// <summary>
    /// A dropped item or an item box: a renderer, a trigger and its icon as the first child.
    /// </summary>
    static GameObject Trigger(GameObject item)
    {
        item.AddComponent<MeshRenderer>();
        item.AddComponent<BoxCollider>();
        Part("Icon", item.transform);
        return item;
    }

    static GameObject Part(string name, Transform parent)
    {
        var part = new GameObject(name);
        part.transform.SetParent(parent, false);
        return part;
    }
}
