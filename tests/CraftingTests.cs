// J15 Craft components, J16 Enchant, J18 Assemble: the stations in Level 1 and the item crafting of the player.
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

public class CraftingTests : GameTest
{
    /// <summary>
    /// Each test starts its own session, so this is looked up anew on every use and never cached.
    /// </summary>
    static GameObject Player => NetworkClient.localPlayer.gameObject;
    static string Warning => WarningText.instance.Text.text;
    static PlayerStats Stats => SaveData.instance.playerStats;
    /// <summary>
    /// Preview items are left out, so counts and lookups see only real items lying in the scene.
    /// </summary>
    static Item[] Items => Object.FindObjectsOfType<Item>().Where(i => !i.PreviewItem).ToArray();
    /// <summary>
    /// Matches by substring of the item code and throws if no item matches, because First has no
    /// default.
    /// </summary>
    static Item ItemWith(string code) => Items.First(i => i.ItemCode.Contains(code));

    // Starts Level 1 and walks to the spot in front of the crafting stations.
    static void StartAtStations()
    {
        Start("Level 1");
        Run("wait 1");
        WalkTo(0f, -2.3f);
    }

    // Places a crafted component on the floor as the stations do (ItemGeneration.SpawnItemComponent), named for aiming.
    static Item Spawn(string component, float x, string name)
    {
        Player.GetComponent<ItemGeneration>().SpawnItemComponent(component, new Vector3(x, 0.5f, -1.6f));
        Run("wait 0.5");
        // Each spawned item is first named Item(Clone); renaming it here keeps the next Spawn's
        // Last from choosing it again and lets aim steps tell the two apart.
        Item item = Items.Last(i => i.name == "Item(Clone)");
        item.name = name;
        return item;
    }

    [Fact]
    public void IronIngotOnAnvilBecomesTheChosenComponent()
    {
        StartAtStations();
        var anvil = Find<AnvilCraftingStation>("Anvil");
        Run("hold LeftShift", "key R", "release LeftShift", "wait 1",
            "aim Leather(Clone)", "input Interact", "aim Anvil", "input Interact");
        // The leather is not a metal, so the anvil warns and keeps no argument.
        Assert.Equal("Requires metal ingot", Warning);
        Assert.Null(anvil.Argument);
        // Putting the leather on the Work Station empties the hand so the ingot can be picked up
        // and placed on the anvil.
        Run("aim Work Station", "input Interact", "wait 0.2", "aim Ingot(Clone)", "input Interact", "aim Anvil", "input Interact", "wait 0.2");
        GameObject ingot = anvil.Argument;
        Assert.Equal("Ingot(Clone)", ingot.name);
        Assert.Equal(1, ingot.layer);
        // The 0.1 tolerance allows for float error when the material snaps to its spot.
        Assert.True(Vector3.Distance(anvil.materialPosition.position, ingot.transform.position) < 0.1f);

        Run("aim Anvil/Tabs/Mace Tab", "input Interact", "aim Anvil", "input Interact", "wait 0.5");
        // Unity's overloaded == makes a destroyed object equal null, so this passes once crafting
        // consumes the ingot. Assert.Null would fail, because the C# reference itself remains.
        Assert.True(ingot == null);
        // Item codes join their parts with '-' and end with the enchantment, None here and Ice
        // after enchanting.
        Item mace = ItemWith("MaceHead-Iron-None");
        Assert.True(Vector3.Distance(anvil.spawnPosition.position, mace.transform.position) < 0.1f);
        Assert.Equal(1f, Stats.ComponentsCrafted.value);
        Assert.Contains("Crafted Mace: Ingot(Clone)", Output);
    }

    [Fact]
    public void AnvilWarnsUndoesAndStaysClearOfItsSpawn()
    {
        StartAtStations();
        var anvil = Find<AnvilCraftingStation>("Anvil");
        Run("aim Anvil", "input Interact");
        Assert.Equal("Material is required to craft a component!", Warning);

        // The leather goes to the Work Station and the ingot onto the anvil. Then the Shift+E item
        // is picked up, so the last Interact reaches the anvil with a full hand.
        Run("hold LeftShift", "key R", "release LeftShift", "wait 1", "aim Leather(Clone)", "input Interact", "aim Work Station",
            "input Interact", "aim Ingot(Clone)", "input Interact", "aim Anvil", "input Interact",
            "hold LeftShift", "key E", "release LeftShift", "wait 1", "aim Item(Clone)", "input Interact", "aim Anvil", "input Interact");
        Assert.Equal("Need empty hand to craft component", Warning);
        Assert.Equal("Ingot(Clone)", anvil.Argument.name);

        // Setting the held item on the Enchanting Station frees the hand. Throw then knocks the
        // ingot off the anvil, which clears the argument and makes the ingot interactable again.
        Run("aim Enchanting Station", "input Interact", "aim Anvil", "input Throw", "wait 1");
        Assert.Null(anvil.Argument);
        GameObject ingot = Find("Ingot(Clone)");
        Assert.Equal(LayerMask.NameToLayer("Interactable"), ingot.layer);
        Assert.True(Vector3.Distance(anvil.materialPosition.position, ingot.transform.position) > 0.3f);

        // The first Interact places the ingot and the second crafts with no tab chosen, which
        // yields a hammer.
        Run("aim Ingot(Clone)", "input Interact", "aim Anvil", "input Interact", "input Interact", "wait 0.5");
        Assert.Contains(Items, i => i.ItemCode == "1-Hammer-Iron-None");
        // The new hammer still lies on the anvil's spawn spot, so placing a second ingot is
        // refused as blocked.
        Player.GetComponent<ItemGeneration>().SpawnIngotMaterial("Iron");
        Run("wait 1", "aim Ingot(Clone)", "input Interact", "aim Anvil", "input Interact");
        Assert.Equal("Station is blocked by something!", Warning);
        Assert.True(anvil.Argument == null);
    }

    [Fact]
    public void ScrapIngotHasNoComponentToCraft()
    {
        StartAtStations();
        // A Scrap ingot has no matching component, so the second Interact warns and nothing is
        // crafted.
        Player.GetComponent<ItemGeneration>().SpawnIngotMaterial("Scrap");
        Run("wait 1", "aim Ingot(Clone)", "input Interact", "aim Sharpening Station", "input Interact", "input Interact");
        Assert.Equal("No existing item component with that material!", Warning);
        Assert.Empty(Items);
    }

    [Fact]
    public void SingleComponentOnEnchantingStationTakesTheChosenEnchantment()
    {
        StartAtStations();
        // Picking the Ice tab before the final Interact sets the enchantment given to the single
        // component on the station.
        Run("hold LeftShift", "key E", "release LeftShift", "wait 1", "aim Item(Clone)", "input Interact",
            "aim Enchanting Station", "input Interact", "aim Enchanting Station/Tabs/Ice Tab", "input Interact",
            "aim Enchanting Station", "input Interact", "wait 0.2");
        Item item = Items.Single();
        Assert.Equal(EnchantmentType.Ice, item.GetComponentInChildren<ItemComponent>().enchantmentType);
        Assert.EndsWith("-Ice", item.GetComponentInChildren<ItemComponent>().CompleteCode);
        Assert.Equal(LayerMask.NameToLayer("Interactable"), item.gameObject.layer);

        // After it is thrown off and placed back, the already enchanted component is refused.
        Run("aim Enchanting Station", "input Throw", "wait 1", "aim Item(Clone)", "input Interact",
            "aim Enchanting Station", "input Interact", "input Interact");
        Assert.Equal("Item Component already enchanted", Warning);
    }

    [Fact]
    public void HeldComponentJoinsThroughAValidSlotAndComesApartAgain()
    {
        StartAtStations();
        Spawn("Handle", -0.5f, "Handle Item");
        Spawn("Iron Sword", 0.5f, "Sword Item");
        var crafting = Player.GetComponent<ItemCrafting>();
        // Aiming at the handle's Up slot while holding the sword is what shows the preview; no
        // Interact is needed yet.
        Run("aim Sword Item", "input Interact", "aim Handle Item/Handle(Clone)/Up");
        Assert.NotNull(crafting.previewItem);
        Assert.Equal(ConnectionSlot.ConnectionType.Up, crafting.previewConnectionSlot.connectionType);

        Run("input Interact", "wait 0.5");
        Item joined = Items.Single();
        Assert.Equal(new[] { "Handle(Clone)", "Iron Sword(Clone)" }, joined.Components.Select(c => c.name));
        // A joined item's code is its component codes joined by '+', in the order of Components.
        Assert.Equal("1-Handle-DeerLeather-None+2-Sword-Iron-None", joined.ItemCode);
        Assert.Equal("UpIronSword-DownNullNull", joined.Components[0].GetComponent<ItemComponent>().ConnectionCode);
        Vector3 rise = joined.Components[1].transform.position - joined.Components[0].transform.position;
        // The sword is expected 0.65 above the handle, within 0.01 in any direction.
        Assert.True(Vector3.Distance(new Vector3(0, 0.65f, 0), rise) < 0.01f, "sword stands on the handle: " + rise);
        Assert.Equal(1f, Stats.ComponentsConnected.value);

        joined.name = "Joined";
        Run("aim Joined", "input Interact", "aim Enchanting Station", "input Interact");
        Assert.Equal("Requires only 1 component", Warning);

        // The debug key scores the held item against the aimed one: a size of 1 for 2 costs a tenth.
        Run("input Throw", "input Throw 0", "wait 1");
        Spawn("Handle", 1.0f, "Spare Handle");
        Run("aim Spare Handle", "input Interact", "aim Joined", "hold LeftShift", "key V", "release LeftShift");
        Assert.Contains("Score: 0.4", Output);

        // Throwing at a component of the joined item detaches it. The spare handle, the old handle
        // and the sword then remain, listed here in ordinal order.
        Run("aim Enchanting Station", "input Interact", "aim Joined/Iron Sword(Clone)", "input Throw", "wait 0.2");
        Assert.Equal(new[] { "1-Handle-DeerLeather-None", "1-Handle-DeerLeather-None", "1-Sword-Iron-None" }, Items.Select(i => i.ItemCode).OrderBy(c => c));
        Assert.Equal(1f, Stats.ComponentsDisconnected.value);
    }

    [Fact]
    public void BannedOrInvalidSlotsDoNotJoin()
    {
        StartAtStations();
        Spawn("Iron Hand Guard", -0.5f, "Guard Item");
        Spawn("Iron Hammer", 0.5f, "Hammer Item");
        // The short wait lets the preview be judged before its validity is read.
        Run("aim Hammer Item", "input Interact", "aim Guard Item/Iron Hand Guard(Clone)/Up", "wait 0.1");
        Assert.False(Player.GetComponent<ItemCrafting>().isValidPreview);
        Run("input Interact");
        Assert.Equal("Connection blocked, no space", Warning);
        Assert.Equal(2, Items.Length);

        Spawn("Iron Sword", 1.0f, "Sword Item");
        Run("aim Sword Item", "wait 0.1");
        // Aiming at the item itself rather than at one of its slots gives no preview. == null also
        // counts a destroyed preview as absent.
        Assert.True(Player.GetComponent<ItemCrafting>().previewItem == null);
    }
}
