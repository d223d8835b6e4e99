// Delivering orders (J19), the pin station (J24), the tutorial book (J25), sound profiles and effects (J26).
using System;
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

public class DeliveryTests : GameTest
{
    /// <summary>
    /// The local player's PlayerControl, looked up again on every access, so it follows whichever
    /// object is the local player at that moment.
    /// </summary>
    static PlayerControl Player => NetworkClient.localPlayer.GetComponent<PlayerControl>();
    static GameManager Game => GameManager.instance;
    static PlayerStats Stats => SaveData.instance.playerStats;
    static string Popup => PopupNotification.instance.popupText.text;
    static string Warning => WarningText.instance.Text.text;
    /// <summary>
    /// Output is split again on every read, so each use returns the Wwise lines printed so far, in
    /// the order they were printed.
    /// </summary>
    string[] Posted => Output.Split('\n').Where(l => l.StartsWith("Wwise event ")).ToArray();

    [Fact]
    public void PinStationKeepsAHeldItemAndGivesItBack()
    {
        Start("Level 1");
        // The book must be picked up first: interacting with the station while holding something
        // pins it.
        Run("wait 1", "aim Tutorial Book", "input Interact");
        var station = Find<PinStation>("Pin Station");
        GameObject book = Find("Tutorial Book");
        Run("aim Pin Station", "input Interact", "wait 1");
        // Pinning empties the hands and snaps the book to within 0.01 of the station. Its
        // kinematic Rigidbody keeps physics from moving it off the station.
        Assert.Null(Player.HoldObject);
        Assert.Same(book, station.pinnedItem.gameObject);
        Assert.True(Vector3.Distance(station.transform.position, book.transform.position) < 0.01f);
        Assert.True(book.GetComponent<Rigidbody>().isKinematic);

        // With empty hands, the same interaction takes the pinned item back and clears pinnedItem.
        Run("aim Pin Station", "input Interact", "wait 0.2");
        Assert.Same(book, Player.HoldObject);
        Assert.Null(station.pinnedItem);
    }

    [Fact]
    public void PinStationWarnsWhenEmptyOrFullAndFreesWhenItsItemIsTaken()
    {
        Start("Level 1");
        // The player's hands are still empty here, so the station has nothing to pin and shows a
        // warning instead.
        Run("wait 1", "aim Pin Station", "input Interact", "wait 0.2");
        var station = Find<PinStation>("Pin Station");
        Assert.Equal("Need something in order to pin here", Warning);
        Run("aim Tutorial Book", "input Interact", "wait 0.2", "aim Pin Station", "input Interact");
        // An iron ingot spawns at the player, giving a second item to try on the already occupied
        // station.
        Player.GetComponent<ItemGeneration>().SpawnIngotMaterial("Iron");
        Run("wait 1", "aim Ingot(Clone)", "input Interact", "wait 0.2", "aim Pin Station", "input Interact", "wait 0.2");
        Assert.Equal("Something is already pinned here", Warning);
        // The refused ingot stays in the player's hands.
        Assert.Equal("Ingot(Clone)", Player.HoldObject.name);

        // Throw is pressed and released to get rid of the ingot. The book is then taken straight
        // off the station rather than through it, and that alone frees the station.
        Run("input Throw 1", "input Throw 0", "aim Tutorial Book", "input Interact", "wait 0.2");
        Assert.Equal("Tutorial Book", Player.HoldObject.name);
        Assert.Null(station.pinnedItem);
    }

    [Fact]
    public void TutorialBookOpensTurnsTwoPagesAndCloses()
    {
        Start("Level 1");
        Run("wait 1", "aim Tutorial Book", "input Interact");
        var book = Find<TutorialBook>("Tutorial Book");
        Book pages = book.autoFlip.ControledBook;
        var animator = book.GetComponent<Animator>();
        // Opening sets the animator's Open flag and posts a page-turn sound on the book.
        Assert.True(animator.GetBool("Open"));
        Assert.Contains("Wwise event Play_Page_Turn posted on Tutorial Book", Posted);
        Assert.Same(pages.background, book.leftPicture.sprite);
        Assert.Same(pages.bookPages[0], book.rightPicture.sprite);

        // Right, right, left ends on page 2, and one more right reaches 4, so each turn moves two
        // pages.
        Run("input CycleRight", "input CycleRight", "input CycleLeft");
        Assert.Equal(2, pages.currentPage);
        // "find" prints the object's state into Output, which includes the book's page line
        // checked below.
        Run("input CycleRight", "find Book Canvas");
        Assert.Equal(4, pages.currentPage);
        Assert.Contains("  Book: current page 4 of 4", Output);

        Assert.False(animator.GetBool("Close"));
        // Throw closes the book: Close is set while Open stays true.
        Run("input Throw 1", "input Throw 0", "find Tutorial Book");
        Assert.True(animator.GetBool("Close"));
        Assert.Contains("  Animator: Open=True, Close=True", Output);
        // The book closes on the last spread: the last page on the left and the background on the
        // right.
        Assert.Same(pages.bookPages[3], book.leftPicture.sprite);
        Assert.Same(pages.background, book.rightPicture.sprite);
        // Once the book is closed, cycling no longer turns pages.
        Run("input CycleLeft");
        Assert.Equal(4, pages.currentPage);
    }

    [Fact]
    public void SparksPlayAfterTheirDelayWhereAskedAndRemoveThemselves()
    {
        Start("Level 1");
        Run("wait 1");
        // The last argument is the delay. After 0.5 s the sparks exist at the requested position
        // but are not playing; after 1.1 s they are.
        NetworkCommands.instance.SpawnNetworkVFX("Sparks", new Vector3(1, 2, 3), 1);
        Run("wait 0.5");
        var sparks = Find<ParticleSystem>("Sparks(Clone)");
        Assert.Equal(new Vector3(1, 2, 3), sparks.transform.position);
        Assert.False(sparks.isPlaying);
        Run("wait 0.6");
        Assert.True(sparks.isPlaying);
        Run("wait 1");
        // Unity's overloaded == reports a destroyed object as null. Assert.Null would fail here,
        // because the C# reference itself is still set.
        Assert.True(sparks == null);

        // An unknown effect name returns null and logs a message instead of throwing.
        Assert.Null(VFXManager.instance.SpawnVFX("Smoke", Vector3.zero));
        Assert.Contains("VFX {Smoke} does not exist", Output);
    }

    // Iron has a profile; leather has none (default's event); a key neither has posts nothing.
    [Fact]
    public void CraftingPostsTheMaterialsEventOrTheDefault()
    {
        Start("Level 1");
        Run("wait 1");
        var components = Resources.LoadAll<ItemComponent>("Items/Item Components");
        var generation = Player.GetComponent<ItemGeneration>();
        string iron = components.First(c => c.materialType == RefinedMaterialType.Iron).name;
        generation.SpawnItemComponent(iron, new Vector3(0, 1, 2));
        Run("wait 0.1");
        // Comparing the whole array also proves that nothing else was posted before this spawn.
        Assert.Equal(new[] { $"Wwise event Play_Craft_Metal posted on {iron}(Clone)" }, Posted);
        string leather = components.First(c => c.materialType == RefinedMaterialType.DeerLeather).name;
        generation.SpawnItemComponent(leather, new Vector3(1, 1, 2));
        Run("wait 0.1");
        Assert.Equal($"Wwise event Play_Craft_Default posted on {leather}(Clone)", Posted.Last());

        // The count is taken first so the next call can be shown to add no line at all.
        int posted = Posted.Length;
        SoundProfileManager.instance.PlaySoundEvent(UIType.Menu, "applause");
        Assert.Equal(posted, Posted.Length);
    }

    // Starts Level 1 and walks to the spot in front of the order counter.
    static void StartAtCounter()
    {
        Start("Level 1");
        Run("wait 1");
        // The spot in front of the counter; WalkTo stops within 0.1 of it.
        WalkTo(-0.4f, 0.5f);
    }

    // Components spawned beside the player, each joined onto the one before's Up slot, then held.
    static void HoldItem(params string[] components)
    {
        for (int i = 0; i < components.Length; i++)
        {
            // Part i spawns at x offset i - 1, so parts 0, 1 and 2 stand in a row at -1, 0 and +1
            // from the player, 0.5 up and 0.6 back.
            Player.GetComponent<ItemGeneration>().SpawnItemComponent(components[i], Player.transform.position + new Vector3(i - 1, 0.5f, -0.6f));
            Run("wait 0.5");
            // Each spawn is named "Item(Clone)"; renaming the last one found gives every part a
            // name that can be aimed at.
            UnityEngine.Object.FindObjectsOfType<Item>().Last(it => it.name == "Item(Clone)").name = "Part " + i;
            // From the second part on, the new part is picked up and used on the previous
            // component's Up child, which joins it on.
            if (i > 0) Run("aim Part " + i, "input Interact", $"aim {components[i - 1]}(Clone)/Up", "input Interact", "wait 0.2");
        }
        // Picking up part 0, the base, holds the whole joined chain.
        Run("aim Part 0", "input Interact");
    }

    // A customer comes to the counter for the order; the player takes the order from it.
    static Customer Arrive(string order)
    {
        Player.GetComponent<OrderManager>().SpawnOrder(Resources.Load<Order>("Orders/" + order));
        // The three seconds give the customer time to reach the counter. The first Customer found
        // is returned, so this expects only one in the level.
        Run("wait 3");
        return UnityEngine.Object.FindObjectOfType<Customer>();
    }

    static Customer TakeOrder(string order)
    {
        Customer customer = Arrive(order);
        Run("aim " + customer.name, "input Interact", "wait 0.3");
        return customer;
    }

    // The custom order's reference item is made again (ItemGeneration.GenerateItem) and delivered.
    [Fact]
    public void ExactItemOfACustomOrderScoresInFull()
    {
        StartAtCounter();
        Customer customer = Arrive("Custom Order");
        // The copy is generated from the customer's own target item and base order.
        Player.GetComponent<ItemGeneration>().GenerateItem(customer.targetItem.gameObject, customer.orderData.baseOrder, false);
        Run("wait 1");
        // Single throws unless exactly one item besides the target exists, and that item is the
        // copy.
        UnityEngine.Object.FindObjectsOfType<Item>().Single(i => i != customer.targetItem).name = "Copy";
        // The first interaction with the customer takes the order and the second delivers the held
        // copy.
        Run("aim Copy", "input Interact", "aim " + customer.name, "input Interact", "wait 0.3", "aim " + customer.name, "input Interact", "wait 0.3");
        Assert.Equal("100%, <color=green>Order Completed</color>", Popup);
        Assert.Equal(100f, Game.points);
    }

    // The key order wants leather handle, iron guard, iron sword: two of three (and the size) is 75%.
    [Fact]
    public void DeliveredItemIsScoredAndTheCustomerLeaves()
    {
        StartAtCounter();
        HoldItem("Handle", "Iron Hand Guard", "Extension");
        Customer customer = TakeOrder("Key Order");
        GameObject item = Player.HoldObject;
        // Taking the order already counts once in OrdersManaged; delivering raises it to 2.
        Assert.Equal(1f, Stats.OrdersManaged.value);
        Run("aim " + customer.name, "input Interact", "wait 0.3");
        Assert.Equal("75%, <color=green>Order Completed</color>", Popup);
        Assert.Equal(75f, Game.points);
        Assert.Equal(0, Game.failedOrders);
        Assert.Equal(Customer.CustomerState.Leaving, customer.state);
        Assert.Null(Player.HoldObject);
        Assert.Equal(2f, Stats.OrdersManaged.value);
        Assert.Equal(1f, Stats.OrdersCompleted.value);
        Run("wait 5");
        // Five seconds later both the customer and the delivered item are destroyed, and Unity's
        // == reports each as null.
        Assert.True(customer == null && item == null);
    }

    // A generic order asks for at least two components: one alone scores 50% at best.
    [Fact]
    public void LoneComponentFailsAGenericOrder()
    {
        StartAtCounter();
        HoldItem("Iron Sword");
        Customer customer = TakeOrder("Generic Order");
        Run("aim " + customer.name, "input Interact", "wait 0.3");
        // Only the ending of the popup is checked, because the exact percentage is not fixed. The
        // failure gives 0 points and one failed order.
        Assert.Contains("%, <color=red>Failed Order</color>. Less than 50% accurate", Popup);
        Assert.Equal(0f, Game.points);
        Assert.Equal(1, Game.failedOrders);
        // A failed generic order does not end the level.
        Assert.False(Game.ReturningToLobby);
    }

    // Two of its three parts, and too small: 50% fails, and a failed key order ends the level.
    [Fact]
    public void KeyOrderHalfRightFailsAndEndsTheLevel()
    {
        StartAtCounter();
        HoldItem("Handle", "Iron Sword");
        Customer customer = TakeOrder("Key Order");
        Run("aim " + customer.name, "input Interact", "wait 1");
        // Exactly 50% still fails: the score has to be above it.
        Assert.Equal("50%, <color=red>Failed Key Order</color>. Less than 50% accurate", Popup);
        // One failed key order takes failedOrders straight to 3, the count that ends the level in
        // TheThirdFailedOrderEndsTheLevel.
        Assert.Equal(3, Game.failedOrders);
        Assert.True(Game.ReturningToLobby);
    }
}
