// Materials jobs: gather (J12), smelt (J13), tan (J14), hold, drop, throw (J17), move and the lift (J22).
using Mirror;
using UnityEngine;
using Xunit;

public class MaterialsTests : GameTest
{
    /// <summary>
    /// The local player's object; the other members and helpers below all read through it.
    /// </summary>
    static GameObject Player => NetworkClient.localPlayer.gameObject;
    static PlayerControl Control => Player.GetComponent<PlayerControl>();
    static Vector3 At => Player.transform.position;

    /// <summary>
    /// Holding Left Shift while pressing Right Shift opens the shop, which the boxes need before
    /// they give materials.
    /// </summary>
    static void OpenShop() => Run("hold LeftShift", "key RightShift", "release LeftShift");

    // Turns the player's view to a point: the brain puts the main camera where the player's camera looks.
    static void LookAt(Vector3 point)
    {
        Player.transform.Find("Camera").LookAt(point);
        // The empty step and a zero Look input let the game take up the new camera direction
        // without turning any further.
        Run("", "input Look 0 0");
    }

    static void Aim(string path) => Run("aim " + path);

    /// <summary>
    /// Returns default, which is null for components, when the hand is empty.
    /// </summary>
    static T Held<T>() => Control.HoldObject != null ? Control.HoldObject.GetComponent<T>() : default;

    /// <summary>
    /// Aims, interacts, then waits 0.1 s so the result is in place before the caller checks the
    /// hand.
    /// </summary>
    static void Take(string box) { Aim(box); Run("input Interact", "wait 0.1"); }

    /// <summary>
    /// Plays Level 1 directly and waits 1 s for the self-hosted player to spawn.
    /// </summary>
    static void Play() { Start("Level 1"); Run("wait 1"); }

    static void StartAtBoxes()
    {
        Play();
        // Walks to x = 2.5, z = 0, from where the boxes, smelter and rack are aimed at.
        WalkTo(2.5f, 0);
    }

    [Fact]
    public void OreBoxGivesIronOreOnceShopIsOpen()
    {
        StartAtBoxes();
        Run("screen");
        Assert.Contains("Iron Ore Box/Canvas/Label: IronOre", Output);
        // Before the shop opens, the box gives nothing and shows a warning.
        Take("Iron Ore Box");
        Assert.Null(Control.HoldObject);
        Assert.Equal("Must open shop first", Find<TMPro.TMP_Text>("Warning Text/Text").text);

        OpenShop();
        Take("Iron Ore Box");
        Assert.Equal(RawMaterialType.IronOre, Held<Ore>().materialType);
    }

    [Fact]
    public void HideBoxGivesRawHideButNotIntoAFullHand()
    {
        StartAtBoxes();
        OpenShop();
        Take("Raw Hide Box");
        GameObject hide = Control.HoldObject;
        Assert.Equal(RawMaterialType.RawDeerLeather, hide.GetComponent<RawHide>().materialType);
        // A second take with the hide still in hand leaves the same object held and shows a
        // warning.
        Take("Raw Hide Box");
        Assert.Equal(hide, Control.HoldObject);
        Assert.Equal("Must have empty hand to pick up material", Find<TMPro.TMP_Text>("Warning Text/Text").text);
    }

    [Fact]
    public void TwoIronOresSmeltIntoAnIronIngotAndTheSmelterTakesNoMoreMeanwhile()
    {
        StartAtBoxes();
        OpenShop();
        var smelter = Find<Smelter>("Smelter");
        Take("Iron Ore Box");
        Aim("Smelter");
        // The first ore fills slot one and shows its mesh, leaving the hand empty.
        Run("input Interact", "wait 0.1");
        Assert.Null(Control.HoldObject);
        Assert.Equal(RawMaterialType.IronOre, smelter.OreOne);
        Assert.True(smelter.OreOneMesh.activeSelf);

        Take("Iron Ore Box");
        Aim("Smelter");
        Run("input Interact", "wait 0.1");
        // The second iron ore starts smelting straight away.
        Assert.Equal(SmelterState.Smelting, smelter.smelterState);
        // While smelting, the smelter refuses copper ore, which stays in the hand.
        Take("Copper Ore Box");
        Aim("Smelter");
        Run("input Interact", "wait 0.1");
        Assert.Equal(RawMaterialType.CopperOre, Held<Ore>().materialType);

        // One more second finishes the smelt: the state returns to Ready and an iron ingot appears
        // within 0.5 of the spawn point.
        Run("wait 1");
        Assert.Equal(SmelterState.Ready, smelter.smelterState);
        Assert.False(smelter.OreOneMesh.activeSelf);
        var ingot = Find<Ingot>("Ingot(Clone)");
        Assert.Equal(RefinedMaterialType.Iron, ingot.materialType);
        Assert.True(Vector3.Distance(ingot.transform.position, smelter.spawnPoint.position) < 0.5f);
    }

    [Fact]
    public void CopperOreDroppedIntoTheSmelterAfterIronGivesScrap()
    {
        StartAtBoxes();
        OpenShop();
        Take("Iron Ore Box");
        Aim("Smelter");
        Run("input Interact", "wait 0.1");
        Take("Copper Ore Box");
        // From x = 4.3, z = 0.4 the player aims at a point 1.6 high and 1.1 further along z, then
        // drops the copper ore into the smelter.
        WalkTo(4.3f, 0.4f);
        LookAt(new Vector3(4.3f, 1.6f, 1.5f));
        Run("input Throw 1", "input Throw 0", "wait 0.5");
        Assert.Null(Control.HoldObject);
        Assert.Equal(SmelterState.Smelting, Find<Smelter>("Smelter").smelterState);
        Run("wait 1");
        // Iron followed by copper smelts into Scrap rather than a metal ingot.
        Assert.Equal(RefinedMaterialType.Scrap, Find<Ingot>("Ingot(Clone)").materialType);
    }

    [Fact]
    public void RawHideOnTheRackBecomesLeatherAfterItsTime()
    {
        StartAtBoxes();
        OpenShop();
        var rack = Find<TanningRack>("Tanning Rack");
        Take("Raw Hide Box");
        Aim("Tanning Rack");
        Run("input Interact", "wait 0.1");
        Assert.Null(Control.HoldObject);
        Assert.Equal(CraftingState.Crafting, rack.craftingState);
        Assert.True(rack.LeatherMesh.activeSelf);

        // At 9.5 s the hide is not yet leather, so interacting gives nothing; half a second later
        // the rack is Finished.
        Run("wait 9.5", "input Interact", "wait 0.1");
        Assert.Null(Control.HoldObject);
        Run("wait 0.5");
        Assert.Equal(CraftingState.Finished, rack.craftingState);
        // Taking the leather returns the rack to Ready and hides its mesh.
        Run("input Interact", "wait 0.1");
        Assert.Equal(RefinedMaterialType.DeerLeather, Held<Leather>().materialType);
        Assert.Equal(CraftingState.Ready, rack.craftingState);
        Assert.False(rack.LeatherMesh.activeSelf);
    }

    [Fact]
    public void RackRefusesOreAndAFullHandWhileTanning()
    {
        StartAtBoxes();
        OpenShop();
        Take("Iron Ore Box");
        Aim("Tanning Rack");
        // The rack rejects ore with a warning; the ore stays in hand and is then dropped to free
        // it.
        Run("input Interact", "wait 0.1");
        Assert.Equal("You're not supposed to use that here", Find<TMPro.TMP_Text>("Warning Text/Text").text);
        Assert.NotNull(Held<Ore>());
        Run("input Throw 1", "input Throw 0", "wait 0.5");

        Take("Raw Hide Box");
        Aim("Tanning Rack");
        Run("input Interact", "wait 0.1");
        // A second hide is refused while the first tans, and stays in the hand.
        Take("Raw Hide Box");
        Aim("Tanning Rack");
        Run("input Interact", "wait 0.1");
        Assert.Equal("Must have an empty hand to pick it up", Find<TMPro.TMP_Text>("Warning Text/Text").text);
        Assert.NotNull(Held<RawHide>());
    }

    [Fact]
    public void PlayerPicksUpWhatItAimsAtDropsItAndThrowsIt()
    {
        StartAtBoxes();
        OpenShop();
        Take("Iron Ore Box");
        GameObject ore = Control.HoldObject;
        // Looks 10 units along x at head height, 1.6, from the player's position.
        LookAt(At + new Vector3(10, 1.6f, 0));
        // Pressing and releasing Throw at once drops the ore near the player, within 1.5, on the
        // floor.
        Run("input Throw 1", "input Throw 0", "wait 1");
        Assert.Null(Control.HoldObject);
        Assert.True(ore.transform.position.y < 0.2f);
        Assert.True(Vector3.Distance(ore.transform.position, At) < 1.5f);

        Aim("Ore(Clone)");
        Outline outline = ore.GetComponentInChildren<Outline>();
        // Aiming at the dropped ore turns on its outline with a width above zero.
        Assert.True(outline.enabled && outline.OutlineWidth > 0);
        Run("input Interact", "wait 0.1");
        Assert.Equal(ore, Control.HoldObject);

        LookAt(At + new Vector3(10, 1.6f, 0));
        Vector3 from = ore.transform.position;
        // Holding Throw for 0.5 s throws instead of dropping: more than 1 unit along x after 0.2
        // s, more than 3 after 2 s.
        Run("input Throw 1", "wait 0.5", "input Throw 0", "wait 0.2");
        Assert.True(ore.transform.position.x - from.x > 1f);
        Run("wait 2");
        Assert.True(ore.transform.position.x - from.x > 3f);
        Assert.True(ore.transform.position.y < 0.2f);
    }

    [Fact]
    public void ZoomNarrowsTheViewAndBack()
    {
        Play();
        Run("input Zoom 1", "wait 1");
        // Zooming in narrows the field of view below 26; zooming out brings it back above 59.
        Assert.True(Camera.main.fieldOfView < 26);
        Run("input Zoom -1", "wait 1");
        Assert.True(Camera.main.fieldOfView > 59);
    }

    [Fact]
    public void PlayerWalksSprintsFasterAndJumpsBackToTheFloor()
    {
        Play();
        // The first 0.3 s lets the player reach walking speed; the next 0.25 s should cover about
        // 1 unit, roughly 4 units per second.
        Run("input Move 1 0", "wait 0.3");
        float x = At.x;
        Run("wait 0.25");
        Assert.InRange(At.x - x, 0.95f, 1.05f);
        Run("input Sprint 1", "wait 0.3");
        x = At.x;
        Run("wait 0.25");
        // Sprinting doubles the distance over the same 0.25 s, to about 2 units.
        Assert.InRange(At.x - x, 1.95f, 2.05f);
        Run("input Sprint 0", "input Move 0 0", "wait 1");

        Run("input Jump 1", "wait 0.3");
        Assert.True(At.y > 0.8f);
        Run("input Jump 0", "wait 1.5");
        // After the jump peak above 0.8, the player lands back at y = 0 within two decimals.
        Assert.Equal(0f, At.y, 2);
    }

    [Fact]
    public void LookTurnsByTheSavedSensitivity()
    {
        // The sensitivity is saved before Play so the level reads 30 when it starts.
        SaveSystem.Save(new PlayerPrefs { MouseSensitivity = 30 }, "PlayerPreferences");
        Play();
        Run("input Look 10 0", "input Look 0 0");
        // One physics step: 10 * 0.06 * (60 frames + 30) / 60 degrees.
        Assert.Equal(0.9f, Player.transform.eulerAngles.y, 3);
    }

    [Fact]
    public void LiftCarriesThePlayerStandingOnIt()
    {
        Play();
        WalkTo(7, 0);
        Transform deck = Find("Lift/Platform").transform;
        // Waits up to 600 frames for the deck to rise above 1, then up to 600 for it to come back
        // down, so the player steps on at the bottom.
        for (int i = 0; i < 600 && deck.position.y < 1; i++) Run("");
        for (int i = 0; i < 600 && deck.position.y > 0; i++) Run("");
        WalkTo(9, 0);
        Run("wait 4");
        Assert.True(deck.position.y > 1.5f);
        // The player rides 0.1 above the deck and stays at x = 9.
        Assert.Equal(deck.position.y + 0.1f, At.y, 1);
        Assert.Equal(9f, At.x, 0);
    }
}
