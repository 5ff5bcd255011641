/*
 * Exercises the item boxes, the boost, the fake item box and the rocket through KartRig and timed
 * Host runs, then the spectator standings, a fading image, a rotating menu camera, the record
 * texts and the Remap extension. Most tests read an effect just after it starts and again once its
 * duration has passed. Standings builds an inactive panel of buttons, each with Name and Place
 * texts, along with a disabled spectator, and Text reads one of those texts back; RaceRulesTests
 * reuses both.
 */
using System.Linq;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The item boxes, the three items, the spectator standings and the small race scripts.
/// </summary>
public class RaceTests : HostTest
{
    [Fact]
    public void ItemBoxGivesAnItemAndComesBack()
    {
        ItemCanvas canvas = KartRig.RaceScene();
        var rig = new KartRig("Racer", Vector3.zero);
        GameObject box = KartRig.ItemBox().gameObject;
        Host.Frame();

        // The trigger message is sent directly, so no physics contact is needed.
        box.SendMessage("OnTriggerEnter", rig.collider);

        Assert.True(rig.racer.hasItem);
        Assert.Single(rig.Held);
        Assert.False(box.GetComponent<MeshRenderer>().enabled);
        Assert.False(box.GetComponent<Collider>().enabled);
        // The box must be hidden and its collider disabled at once, and both must be back on
        // within 10 s.
        Host.Run(10);
        Assert.True(box.GetComponent<MeshRenderer>().enabled);
        Assert.True(box.GetComponent<Collider>().enabled);
        AssertNoExceptions();
    }

    [Fact]
    public void BoostRaisesTheAccelerationForThreeSeconds()
    {
        KartRig.RaceScene();
        var rig = new KartRig("Racer", Vector3.zero);
        // The boost is given the kart so it can raise the base acceleration of 120 to 220 and show
        // the speed blur; three seconds later both are restored and the boost component is off.
        rig.racer.boost.kart = rig.kart;
        rig.UseItem(2);
        Host.Run(0.1f);
        Assert.Equal(220, rig.kart.acceleration);
        Assert.True(rig.kart.speedBlur.activeSelf);

        Host.Run(3);
        Assert.Equal(120, rig.kart.acceleration);
        Assert.False(rig.kart.speedBlur.activeSelf);
        Assert.False(rig.racer.boost.enabled);
        AssertNoExceptions();
    }

    [Fact]
    public void FakeItemBoxSpinsOutTheKartThatHitsIt()
    {
        KartRig.RaceScene();
        var rig = new KartRig("Racer", Vector3.zero);
        var victim = new KartRig("Victim", new Vector3(0, 0, 10));
        rig.UseItem(1);
        // After 0.6 s the mine has dropped and armed, sitting at the racer's position raised to y
        // 0.75.
        Host.Run(0.6f);
        FakeItemBoxScript mine = Object.FindObjectsOfType<FakeItemBoxScript>().Single(f => !f.racer);
        Assert.Equal(new Vector3(0, 0.75f, 0), mine.transform.position);
        Assert.True(mine.mineActive);
        Assert.False(rig.racer.fakeItem.enabled);

        mine.SendMessage("OnTriggerEnter", victim.collider);
        // During the spin the victim's acceleration falls to 10 and its drag rises to 5; 1.75 s
        // after the hit they are back at 120 and 2.
        Host.Run(0.75f);
        Assert.Equal(10, victim.kart.acceleration);
        Assert.Equal(5, victim.body.drag);
        Host.Run(1);

        Assert.Equal(120, victim.kart.acceleration);
        Assert.Equal(2, victim.body.drag);
        // The victim's model is expected to end turned -90 degrees about y relative to its kart.
        Assert.Equal(Quaternion.Euler(0, -90, 0) * Vector3.forward, victim.model.localRotation * Vector3.forward);
        Assert.False(mine);
        AssertNoExceptions();
    }

    [Fact]
    public void BounceRocketTravelsAndSpinsOutAKart()
    {
        KartRig.RaceScene();
        var rig = new KartRig("Racer", Vector3.zero);
        var victim = new KartRig("Victim", new Vector3(0, 0, 30));
        rig.UseItem(0);
        Host.Run(0.6f);
        ForwardRocketScript rocket = Object.FindObjectsOfType<ForwardRocketScript>().Single(r => !r.racer);
        Assert.True(rocket.rocketActive);
        // The rocket has already passed the victim at z 30, so the hit is sent by hand.
        Assert.True(rocket.transform.position.z > 30);

        rocket.SendMessage("OnTriggerEnter", victim.collider);
        Host.Frame();
        Assert.Equal(10, victim.kart.acceleration);
        // The hit spawns an Explosion, and it must be gone, along with the rocket, two seconds
        // later.
        Assert.NotNull(Object.FindObjectOfType<Explosion>());
        Host.Run(2);

        Assert.Equal(120, victim.kart.acceleration);
        Assert.False(rocket);
        Assert.Null(Object.FindObjectOfType<Explosion>());
        AssertNoExceptions();
    }

    [Fact]
    public void StandingsFollowTheKartsAndAClickSpectatesOne()
    {
        LeaderboardDisplay board = Standings(3);
        JoinNewRoom();
        // Ada's name comes from the DisplayName custom property, and her kart is instantiated over
        // Photon from a registered resource so that it belongs to the local player; the plain kart
        // is expected to show Racer.
        PhotonNetwork.LocalPlayer.SetCustomProperties(new Hashtable { { "DisplayName", "Ada" } });
        GameObject prefab = Host.CreatePrefab("Kart");
        prefab.AddComponent<KartController>();
        prefab.AddComponent<PhotonView>();
        Host.AddResource("Kart", prefab);
        KartController ada = PhotonNetwork.Instantiate("Kart", Vector3.zero, Quaternion.identity).GetComponent<KartController>();
        KartController other = new GameObject("Other").AddComponent<KartController>();
        other.transform.position = new Vector3(0, 0, 20);
        ada.positionInRace = 2;
        other.positionInRace = 1;

        board.gameObject.SetActive(true);
        Host.Run(1.5f);

        Button adaButton = board.buttonIndex.Single(b => Text(b, "Name") == "Ada");
        Button otherButton = board.buttonIndex.Single(b => Text(b, "Name") == "Racer");
        Assert.Equal("2", Text(adaButton, "Place"));
        Assert.Equal("1", Text(otherButton, "Place"));
        // The expected anchored position is x 72.4 and y 471 - 140 - 2 * 28 = 275.
        Assert.Equal(new Vector3(72.4f, 471 - 140 - 2 * 28), (Vector3)adaButton.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal("No Racer", Text(board.buttonIndex[2], "Name"));
        Assert.False(board.buttonIndex[2].interactable);

        // Clicking the other kart's button must place the spectator camera at that kart's position
        // plus the follow offset.
        board.spectatorController.enabled = true;
        otherButton.onClick.Invoke();
        Host.Frame();
        Assert.Equal(other.transform.position + board.spectatorController.followOffset, board.spectatorController.spectatorCamera.transform.position);
    }

    /// <summary>
    /// A standings panel of buttons, each with a Name and a Place text, and the spectator it points; built inactive.
    /// </summary>
    internal static LeaderboardDisplay Standings(int buttons)
    {
        // The spectator is switched off until a test turns it on, and each button gets active Name
        // and Place children that Text finds by name.
        SpectatorController spectator = new GameObject("Spectator").AddComponent<SpectatorController>();
        spectator.spectatorCamera = new GameObject("Spectator Camera").AddComponent<Camera>();
        spectator.enabled = false;
        LeaderboardDisplay board = Make<LeaderboardDisplay>("Standings");
        for (int i = 0; i < buttons; i++)
        {
            Button button = Make<Button>("Button " + i, board.transform);
            Make<TextMeshProUGUI>("Name", button.transform).gameObject.SetActive(true);
            Make<TextMeshProUGUI>("Place", button.transform).gameObject.SetActive(true);
            button.gameObject.SetActive(true);
        }
        return board;
    }

    /// <summary>
    /// Throws if the button has no child with that name, or if that child has no TextMeshProUGUI.
    /// </summary>
    internal static string Text(Button button, string part) => button.transform.Find(part).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void FadingImageRecordTextsAndRotatingCamera()
    {
        DisappearingImage fading = Make<DisappearingImage>();
        fading.image = Make<Image>("Image", fading.transform);
        fading.image.gameObject.SetActive(true);
        // With one second of wait and one second of fade, alpha is near halfway at 1.5 s and the
        // image is off with zero alpha by 2.1 s.
        fading.waitTime = 1;
        fading.fadeOutTime = 1;
        Rotate menuCamera = new GameObject("Menu Camera").AddComponent<Rotate>();
        fading.gameObject.SetActive(true);

        Host.Run(1.5f);
        Assert.InRange(fading.image.color.a, 0.3f, 0.7f);
        Host.Run(0.6f);
        Assert.False(fading.image.gameObject.activeSelf);
        Assert.Equal(0, fading.image.color.a);
        // After 2.1 s the menu camera has turned 10.5 degrees about y, which is 5 degrees per
        // second; once canRot is false it holds that heading.
        Assert.Equal(Quaternion.Euler(0, 10.5f, 0) * Vector3.forward, menuCamera.transform.forward);

        menuCamera.canRot = false;
        Host.Run(1);
        Assert.Equal(Quaternion.Euler(0, 10.5f, 0) * Vector3.forward, menuCamera.transform.forward);

        RecordHolder record = new GameObject("Record").AddComponent<RecordHolder>();
        record.trackDisplay = Make<TextMeshProUGUI>();
        record.lapDisplay = Make<TextMeshProUGUI>();
        record.raceDisplay = Make<TextMeshProUGUI>();
        // The track, lap and race texts are filled in argument order.
        record.AssignTexts("Island", "0:42", "2:10");
        Assert.Equal(new[] { "Island", "0:42", "2:10" }, new[] { record.trackDisplay.text, record.lapDisplay.text, record.raceDisplay.text });
    }

    [Fact]
    public void RemapMapsOneRangeOntoAnother()
    {
        // 5 lies halfway through 0 to 10, so it maps to halfway through 0 to 100, which is 50.
        Assert.Equal(50, 5f.Remap(0, 10, 0, 100));
    }
}
