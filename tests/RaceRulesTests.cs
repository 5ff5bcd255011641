/*
 * Checks the race rules by loading a race scene through KartRig, building karts, driving single
 * frames and timed runs through Host, and asserting on held items, acceleration, drag and the
 * spawned rocket and mine objects. Each test does its own setup first: the scene or room comes
 * before the karts, and the karts come before any frames run. The standings tests reuse
 * RaceTests.Standings to build a panel of Name and Place buttons and RaceTests.Text to read them
 * back.
 */
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules the race rests on: one item at a time, held until it is over, and only for this client's racer;
/// one boost at a time, the rocket's walls, track and lifetime, the mine's arming, the spin-out in a room, and the
/// standings' slots, in a lobby too and among children that are not whole buttons.
/// </summary>
public class RaceRulesTests : HostTest
{
    [Fact]
    public void RacerHoldsOneItemUntilItIsOver()
    {
        ItemCanvas canvas = KartRig.RaceScene();
        var rig = new KartRig("Racer", Vector3.zero);
        Host.Frame();

        // A second pickup while an item is held must leave the same single held behaviour in
        // place, neither replacing it nor adding a second.
        canvas.ItemPickUp(rig.racer);
        Behaviour held = rig.Held.Single();
        canvas.ItemPickUp(rig.racer);
        Assert.Equal(new[] { held }, rig.Held);

        // Shift uses the held item, so the pickup 0.1 s later comes while that item is still
        // running and must be refused; by 3.2 s the item is over and nothing is held.
        Host.PressKey(KeyCode.LeftShift);
        Host.Run(0.1f);
        canvas.ItemPickUp(rig.racer);
        Host.Run(3.1f);
        Assert.Empty(rig.Held);
        Assert.False(rig.racer.hasItem);

        // Once the first item has ended, a pickup is accepted again.
        canvas.ItemPickUp(rig.racer);
        Assert.True(rig.racer.hasItem);
        Assert.Single(rig.Held);
    }

    [Fact]
    public void AnotherClientsKartTakingABoxGetsNothingHere()
    {
        KartRig.RaceScene();
        // A room with another player is added and joined before the kart and box are built, so the
        // box's trigger runs while this client is in a room.
        Room room = PhotonCloud.AddRoom(null, null, new RoomOptions());
        PhotonCloud.AddPlayer(room, null);
        PhotonNetwork.ConnectUsingSettings();
        Host.Frame();
        PhotonNetwork.JoinRandomRoom(null, 0);
        var other = new KartRig("Other", Vector3.zero);
        ItemBoxScript box = KartRig.ItemBox();
        Host.Frame();

        // The box is still used up, with its renderer off, though the other client's kart gets no
        // item here.
        box.SendMessage("OnTriggerEnter", other.collider);

        Assert.False(box.GetComponent<MeshRenderer>().enabled);
        Assert.False(other.racer.hasItem);
        Assert.Empty(other.Held);
    }

    [Fact]
    public void SecondShiftDuringABoostDoesNotStack()
    {
        KartRig.RaceScene();
        var rig = new KartRig("Racer", Vector3.zero);
        // Item 2 is the boost, as RaceTests.BoostRaisesTheAccelerationForThreeSeconds shows; the
        // second Shift at 1.5 s lands in the middle of that boost.
        rig.UseItem(2);
        Host.Run(1.5f);

        Host.PressKey(KeyCode.RightShift);
        Host.Run(1.6f);

        // At 3.1 s the first boost's three seconds are over, so base acceleration 120 and an
        // uncalled boost show the second press did not start another.
        Assert.Equal(120, rig.kart.acceleration);
        Assert.False(rig.racer.boost.called);
    }

    [Fact]
    public void RocketBouncesOffAWallAndKeepsAboveTheTrack()
    {
        KartRig.RaceScene();
        var rig = new KartRig("Racer", Vector3.zero);
        // Each mask holds a single layer bit, so the rocket only treats the wall as something to
        // hit and the track as ground.
        rig.flyingRocket.hitMask = 1 << LayerMask.NameToLayer("Wall");
        rig.flyingRocket.trackMask = 1 << LayerMask.NameToLayer("Track");
        // The track's top is at y 0 (centre -1, height 2), and the wall's near face is at z 19.5,
        // in front of the kart at the origin.
        Box("Track", new Vector3(0, -1, 0), new Vector3(200, 2, 200));
        Box("Wall", new Vector3(0, 1, 20), new Vector3(40, 6, 1));
        rig.UseItem(0);
        Host.Run(0.3f);

        // The predicate drops every rocket script whose racer is set, leaving exactly one fired
        // rocket.
        ForwardRocketScript rocket = Object.FindObjectsOfType<ForwardRocketScript>().Single(r => !r.racer);
        // After 0.3 s the rocket must have turned round to face -z, be short of the wall's near
        // face at 19.5, and fly at height 1 above the track's top.
        Assert.True(rocket.transform.forward.z < -0.99f);
        Assert.True(rocket.transform.position.z < 19.5f);
        Assert.Equal(1, rocket.transform.position.y, 3);
    }

    /// <summary>
    /// Makes a box collider whose name and layer both come from the given layer name, with centre
    /// and size in world units.
    /// </summary>
    static void Box(string layer, Vector3 center, Vector3 size)
    {
        BoxCollider box = new GameObject(layer).AddComponent<BoxCollider>();
        box.gameObject.layer = LayerMask.NameToLayer(layer);
        box.transform.position = center;
        box.size = size;
    }

    [Fact]
    public void RocketEndsAfterItsLifetime()
    {
        KartRig.RaceScene();
        var rig = new KartRig("Racer", Vector3.zero);
        rig.UseItem(0);
        Host.Frame();
        ForwardRocketScript rocket = Object.FindObjectsOfType<ForwardRocketScript>().Single(r => !r.racer);

        // The lifetime ends between 7.4 s and 7.6 s; Unity's destroyed objects compare false, so
        // the two checks bracket the moment the rocket is destroyed.
        Host.Run(7.4f);
        Assert.True(rocket);
        Host.Run(0.2f);

        Assert.False(rocket);
        Assert.False(rig.racer.rocket.enabled);
    }

    [Fact]
    public void MineIsHarmlessUntilArmed()
    {
        KartRig.RaceScene();
        var rig = new KartRig("Racer", Vector3.zero);
        rig.UseItem(1);
        Host.Frame();
        FakeItemBoxScript mine = Object.FindObjectsOfType<FakeItemBoxScript>().Single(f => !f.racer);

        // The mine is hit one frame after it was dropped, before it arms, so the kart keeps its
        // base acceleration of 120 and the mine stays visible.
        mine.SendMessage("OnTriggerEnter", rig.collider);
        Host.Frame();

        Assert.Equal(120, rig.kart.acceleration);
        Assert.True(mine.GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void MineAndRocketInARoomRestoreTheKartAfterTheSpin()
    {
        KartRig.RaceScene();
        JoinNewRoom();
        var rig = new KartRig("Racer", Vector3.zero);
        var victim = new KartRig("Victim", new Vector3(0, 0, 10));
        rig.InRoom();

        rig.UseItem(1);
        // The 0.6 s wait lets the mine arm, as in RaceTests.FakeItemBoxSpinsOutTheKartThatHitsIt.
        Host.Run(0.6f);
        FakeItemBoxScript mine = Object.FindObjectsOfType<FakeItemBoxScript>().Single(f => !f.racer);
        mine.SendMessage("OnTriggerEnter", victim.collider);
        // Two seconds after the hit the victim must be back at acceleration 120 and drag 2, and
        // the mine must be gone.
        Host.Run(2);
        Assert.Equal(120, victim.kart.acceleration);
        Assert.Equal(2, victim.body.drag);
        Assert.False(mine);

        rig.UseItem(0);
        Host.Run(0.6f);
        ForwardRocketScript rocket = Object.FindObjectsOfType<ForwardRocketScript>().Single(r => !r.racer);
        // The parent is kept because the whole rocket root, not only the rocket, must be destroyed
        // after the hit.
        GameObject rocketRoot = rocket.transform.parent.gameObject;
        rocket.SendMessage("OnTriggerEnter", victim.collider);
        Host.Run(2);
        Assert.Equal(120, victim.kart.acceleration);
        Assert.Equal(2, victim.body.drag);
        Assert.False(rocketRoot);
    }

    [Fact]
    public void StandingsNumberEachSlotOnceAndBlankADestroyedKart()
    {
        // Four slots and three karts; the fourth kart arrives after the board is running and must
        // take slot 4, so the places read 1 to 4 once each.
        LeaderboardDisplay board = RaceTests.Standings(4);
        KartController[] karts = Enumerable.Range(0, 3).Select(i => new GameObject("Kart " + i).AddComponent<KartController>()).ToArray();
        board.gameObject.SetActive(true);
        Host.Run(0.6f);

        new GameObject("Late Kart").AddComponent<KartController>();
        Host.Run(0.5f);
        Assert.Equal(new[] { "1", "2", "3", "4" }, board.buttonIndex.Select(b => RaceTests.Text(b, "Place")));

        // Destroying the second kart must blank its slot: the name reads No Racer, the place reads
        // -, and the button can't be clicked.
        Object.Destroy(karts[1].gameObject);
        Host.Run(0.1f);
        Button emptied = board.buttonIndex[1];
        Assert.Equal("No Racer", RaceTests.Text(emptied, "Name"));
        Assert.Equal("-", RaceTests.Text(emptied, "Place"));
        Assert.False(emptied.interactable);
    }

    [Fact]
    public void StandingsInALobbyCountDownBySlot()
    {
        // In the lobby scene the places count down by slot, so two karts give 2 and then 1, and
        // the unused third slot shows -.
        SceneManager.LoadScene("Esports-Lobby");
        Host.Frame();
        LeaderboardDisplay board = RaceTests.Standings(3);
        new GameObject("Kart 0").AddComponent<KartController>();
        new GameObject("Kart 1").AddComponent<KartController>();

        board.gameObject.SetActive(true);
        Host.Run(0.6f);

        Assert.Equal(new[] { "2", "1", "-" }, board.buttonIndex.Select(b => RaceTests.Text(b, "Place")));
    }

    [Fact]
    public void StandingsSkipChildrenThatAreNotWholeButtons()
    {
        LeaderboardDisplay board = RaceTests.Standings(2);
        // Reparenting moves the two whole buttons to the end, so the header and the textless
        // button come first and the textless one sits at child index 1, the index the expected log
        // names.
        Transform[] whole = { board.transform.GetChild(0), board.transform.GetChild(1) };
        Make<Image>("Header", board.transform);
        Make<Button>("Textless Button", board.transform);
        foreach (Transform button in whole)
        {
            button.SetParent(null);
            button.SetParent(board.transform, false);
        }
        new GameObject("Kart 0").AddComponent<KartController>();
        new GameObject("Kart 1").AddComponent<KartController>();

        board.gameObject.SetActive(true);
        Host.Run(0.6f);

        // The textless button must be logged and skipped without an exception, while both whole
        // buttons still get a racer's name.
        Assert.True(Logged("Button #1 failed to initialize. Does it have a Name and Place?"));
        Assert.Equal(new[] { "Racer", "Racer" }, whole.Select(b => RaceTests.Text(b.GetComponent<Button>(), "Name")));
        AssertNoExceptions();
    }
}
