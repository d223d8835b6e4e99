// Shop jobs: open the shop (J9), orders arrive (J10), take an order (J11), screen feedback (J23).
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives a running game scene through scripted commands (waits, clicks, aiming, input) and then
/// checks scene objects, UI texts and SaveData counters: the open-sign hint and clock, customer
/// arrival and naming, generic and custom orders, order schedules per difficulty, patience running
/// out, taking an order, and HUD popups. Most tests start Level 1, interact with the Open Sign a
/// second later, then wait a fixed number of seconds before asserting. The helpers below share that
/// opening sequence, so the waits in each test count from the same moment. Many assertions depend
/// on those exact waits, so changing one usually shifts the checks after it.
/// </summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Object name of the host's player, used both to find its OrderManager and as the interacting
    /// player object.
    /// </summary>
    const string Player = "Player [connId=0]";

    // The whole flow: menu, host, lobby, start Level 1 (no AutoHosting object, so the hint runs).
    static void Host() =>
        Run("wait 1", "click Main Menu/Host Button", "wait 1", "click Lobby/Canvas/Start Button");

    // Aims at the object and interacts, as a user does.
    static void Interact(string path) => Run("aim " + path, "input Interact");

    /// <summary>
    /// An empty result is how the tests tell that no hint or customer marker is showing; the array
    /// order is whatever FindObjectsOfType returns.
    /// </summary>
    static string[] Labels() =>
        Object.FindObjectsOfType<TargetIndicator>().Select(t => t.label.text).ToArray();

    /// <summary>
    /// Reads the CanvasGroup alpha on the first T found, so 0 means fully faded out and values in
    /// between mean a fade is running.
    /// </summary>
    static float Alpha<T>() where T : Component => Object.FindObjectOfType<T>().GetComponent<CanvasGroup>().alpha;

    /// <summary>
    /// Callers choose seconds counted from the sign interaction: 10.2 catches the first customer on
    /// arrival, 12.5 finds it at the wait point, 25.5 lets a second one arrive.
    /// </summary>
    static Customer OpenAndWaitForCustomer(float seconds)
    {
        Start("Level 1");
        Run("wait 1");
        Interact("Open Sign");
        Run("wait " + seconds);
        // Returns null if no customer has arrived yet, which the callers either assert on or let
        // fail.
        return Object.FindObjectOfType<Customer>();
    }

    [Fact]
    public void HintShowsUntilTheSignOpensTheShop()
    {
        Start();
        Host();
        // The hint appears between 9.5 and 10.5 seconds after the level starts, so the first check
        // falls just before it.
        Run("wait 9.5");
        Assert.Empty(Labels());
        Run("wait 1");
        Assert.Equal(new[] { "Open the shop when you're ready!" }, Labels());
        // With the sign behind and to the left of the view, the marker stands on the left edge, not in a corner.
        Run("aim Anvil");
        Vector3 marker = Object.FindObjectOfType<TargetIndicator>().transform.position;
        // Screen coordinates: x in the left half and y above 100 pixels rule out the bottom-left
        // corner.
        Assert.True(marker.x < Screen.width / 2f && marker.y > 100, "marker at " + marker);
        // The hint hides after 15 seconds and is back 20 seconds later, so it keeps repeating
        // while the shop stays closed.
        Run("wait 15");
        Assert.Empty(Labels());
        Run("wait 20");
        Assert.Single(Labels());

        Interact("Open Sign");
        Run("wait 1.5");
        Assert.True(GameManager.instance.GameStarted);
        Assert.True(Find<Animator>("Open Sign").GetBool("Flip"));
        Assert.Equal("Shop Opened!", Find<PopupNotification>("Popup Notification").popupText.text);
        Assert.Empty(Labels());
        // Matches a 5:00 clock with remaining seconds shown rounded down: about 1.5 s gone gives
        // 298.5, shown as 4:58.
        Assert.Equal("4:58", Find<TMPro.TMP_Text>("HUD/Time").text);
        Run("wait 30");
        Assert.DoesNotContain("Open the shop when you're ready!", Labels());
    }

    [Fact]
    public void SecondInteractionDoesNotRestartTheClockAndNoHintWhenAutoHosting()
    {
        Start("Level 1");
        Run("wait 12");
        // Twelve seconds is past the point where the hosted flow shows the hint, so an empty list
        // here shows the hint never ran.
        Assert.Empty(Labels());
        Interact("Open Sign");
        Run("wait 3");
        float left = GameManager.instance.timeLeft;
        // By 3 s the "Shop Opened!" popup has already faded out, so a new popup would be visible
        // below.
        Assert.Equal(0f, Alpha<PopupNotification>());
        Interact("Open Sign");
        Run("wait 0.5");
        Assert.Equal(0f, Alpha<PopupNotification>());
        // timeLeft keeps falling rather than going back to its start, and no second popup appears.
        Assert.True(GameManager.instance.timeLeft < left);
    }

    [Fact]
    public void CustomerArrivesWithPaperPinnedAndWaits()
    {
        Customer customer = OpenAndWaitForCustomer(10.2f);
        Assert.NotNull(customer);
        // Names are one per line, so the customer's name must equal one whole line of the asset.
        string[] names = Resources.Load<TextAsset>("Text Data/Customer Names").text.Split('\n');
        Assert.Contains(customer.name, names);
        Assert.Equal(customer.name, customer.NameText.text);
        Assert.Equal("ORDER #1", customer.orderPaper.orderText.text);
        Assert.Equal(customer.name, customer.orderPaper.orderTypeText.text);
        // The paper reads "ORDER #1" while the bulletin pin reads "Order #1"; both are checked as
        // written.
        Assert.Equal("Order #1", Find<TMPro.TMP_Text>("Bulletin Board/Pin 1/Order Number").text);
        Assert.Equal(customer.name, Find<TMPro.TMP_Text>("Bulletin Board/Pin 1/Name").text);

        Run("wait 2");
        Vector3 wait = Find("Order Station/Wait Point").transform.position;
        // Two seconds after arriving, the customer stands within 0.1 units of the wait point.
        Assert.True(Vector3.Distance(wait, customer.transform.position) < 0.1f);
        Assert.Equal(new[] { "?" }, Labels());
        Assert.Equal("Customer ready to order", Find<PopupNotification>("Popup Notification").popupText.text);
        Assert.InRange(customer.orderTimes.x, 17f, 18.5f);
    }

    [Fact]
    public void GenericAndCustomOrdersBothArriveEarly()
    {
        // At 25.5 s exactly one generic and one custom customer exist; Single throws if either
        // count differs.
        OpenAndWaitForCustomer(25.5f);
        var customers = Object.FindObjectsOfType<Customer>();
        Customer generic = customers.Single(c => c.orderData.orderType == OrderType.Generic);
        Customer custom = customers.Single(c => c.orderData.orderType == OrderType.Custom);
        // Generic orders carry no target item; their requirements appear as "- At least ..." text
        // lines on the paper instead.
        Assert.Null(generic.targetItem);
        Assert.Contains(generic.orderPaper.genericOrderContainer.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text.StartsWith("- At least "));
        Assert.Equal("ORDER #2", custom.orderPaper.orderText.text);
        Assert.True(custom.orderPaper.customOrderImage.activeSelf);
        // The custom order's picture comes from the paper's item camera rendering into the paper's
        // own render texture.
        Assert.Same(custom.orderPaper.renderTexture, custom.orderPaper.itemCamera.targetTexture);
        Assert.True(custom.targetItem.GenerationItem);
        Assert.InRange(custom.targetItem.Components.Count, 2, 3);
        Assert.Equal("Handle", custom.targetItem.Components[0].GetComponent<ItemComponent>().ComponentCode);
    }

    [Fact]
    public void EveryDifficultyKeepsItsOrderCountAndTheKeyOrder()
    {
        var levels = Resources.Load<LevelDifficulties>("Levels/Level 1 Difficulties");
        foreach (LevelData level in new[] { levels.SoloLevelData, levels.DuoLevelData, levels.PartyLevelData })
        {
            var orders = level.InitializeOrders();
            // The sum is cast to uint so it compares with targetNormalOrders + 1 as the same type.
            Assert.Equal(level.targetNormalOrders + 1, (uint)orders.Values.Sum(l => l.Count));
            Assert.Contains(orders[25], o => o is CustomOrder);
            Assert.Contains(orders[150], o => o.KeyOrder);
            // Dictionary keys must all lie between 1 and LevelTime inclusive.
            Assert.All(orders.Keys, t => Assert.InRange(t, 1, level.LevelTime));
        }

        // A level with no normal orders to fill its count with has no orders, and no error.
        var empty = ScriptableObject.CreateInstance<LevelData>();
        // Overwrites the fresh asset with empty order lists, so InitializeOrders has nothing to
        // draw from.
        JsonUtility.FromJsonOverwrite("{\"normalOrders\": [], \"specificOrders\": [], \"keyOrders\": []}", empty);
        Assert.Empty(empty.InitializeOrders());
    }

    // Nine orders, one more than there are customer names: each customer still gets a name, and each generated
    // generic order keeps the one or two requirements its asset asks for.
    [Fact]
    public void MoreOrdersThanNamesStillArriveWithTheirAssetsRequirementRange()
    {
        Start("Level 1");
        Run("wait 1");
        var manager = Find<OrderManager>(Player);
        var names = Resources.Load<TextAsset>("Text Data/Customer Names").text.Split('\n');
        // Seeding Unity's random makes the name picks and generated requirements repeat on every
        // run.
        Random.InitState(3);
        // SpawnOrder is called straight on the manager, without opening the shop first.
        for (int i = 0; i < 9; i++) manager.SpawnOrder(Resources.Load<Order>("Orders/Generic Order"));
        Run("wait 0.5");
        var customers = Object.FindObjectsOfType<Customer>();
        Assert.Equal(9, customers.Length);
        Assert.All(customers, c => Assert.Contains(c.name, names));
        Assert.All(customers, c => Assert.InRange(c.orderData.genericOrder.requirements.componentRequirements.Count, 1, 2));
    }

    [Fact]
    public void CustomerLeavesAndFailsTheOrderWhenPatienceRunsOut()
    {
        Customer customer = OpenAndWaitForCustomer(10.2f);
        string name = customer.name;
        // Stored to show a missed order leaves OrdersCompleted unchanged.
        float completed = SaveData.instance.playerStats.OrdersCompleted.value;
        Run("wait 19");
        // Nineteen seconds after arrival the customer is still waiting and no error mark is shown.
        Assert.Equal("- - -", Find<TMPro.TMP_Text>("HUD/Errors").text);
        Run("wait 1.5");
        Assert.Equal(Customer.CustomerState.Leaving, customer.state);
        Assert.Equal("Missed Order!", Find<PopupNotification>("Popup Notification").popupText.text);
        // One missed order fills the first of the three error slots.
        Assert.Equal("x - -", Find<TMPro.TMP_Text>("HUD/Errors").text);
        Assert.Equal("Leaving", customer.bubbleText.text);
        // The leaving customer's name goes back into the manager's customerNames.
        Assert.Contains(name, Find<OrderManager>(Player).customerNames);
        Assert.Equal(completed, SaveData.instance.playerStats.OrdersCompleted.value);
        // The pin is no longer Subsribed once the order fails.
        Assert.False(Find<OrderPin>("Bulletin Board/Pin 1").Subsribed);
        Run("wait 5");
        // Unity's overloaded == reports a destroyed object as null, which a plain null check would
        // not see.
        Assert.True(customer == null);
    }

    // A customer that has started to leave takes no order.
    [Fact]
    public void ALeavingCustomerTakesNoOrder()
    {
        Customer customer = OpenAndWaitForCustomer(10.2f);
        WalkTo(-0.4f, 0.5f);
        while (customer.state != Customer.CustomerState.Leaving) Run("");
        float managed = SaveData.instance.playerStats.OrdersManaged.value;
        Interact(customer.name);
        Run("wait 0.3");
        // The interaction still reaches the customer, but its state and OrdersManaged stay
        // unchanged.
        Assert.Contains("Interact Customer", Output);
        Assert.Equal(Customer.CustomerState.Leaving, customer.state);
        Assert.Equal(managed, SaveData.instance.playerStats.OrdersManaged.value);
    }

    [Fact]
    public void TakingAnOrderMovesThePaperToTheCounterOnce()
    {
        Customer customer = OpenAndWaitForCustomer(12.5f);
        WalkTo(-0.4f, 0.5f);
        float managed = SaveData.instance.playerStats.OrdersManaged.value;
        Interact(customer.name);
        Run("wait 0.2");
        Assert.Contains("Interact Customer", Output);
        Assert.Equal(Customer.CustomerState.WaitingAwayFromCounter, customer.state);
        Assert.False(customer.bubble.activeSelf);
        // "{NULL}" is the bubble text left after the order is taken.
        Assert.Equal("{NULL}", customer.bubbleText.text);
        Assert.Empty(Labels());
        Assert.True(Find("Bulletin Board/Pin 1/Model").activeSelf);
        Assert.Equal(managed + 1, SaveData.instance.playerStats.OrdersManaged.value);
        Run("wait 1");
        Vector3 paper = customer.orderPaper.transform.position;
        Assert.True(Vector3.Distance(Find("Order Station").transform.position, paper) < 1.5f);
        // A collider under 0.05 units tall means the paper lies flat on the counter.
        Assert.True(customer.orderPaper.GetComponent<Collider>().bounds.size.y < 0.05f, "the paper lies flat");

        // The customer now walks off out of reach, so the call is made as PlayerControl.CmdInteract makes it
        // for empty hands.
        customer.Interact(Find(Player), null);
        Run("wait 0.5");
        // Splitting Output on the marker yields one more piece than there are matches, so 2 means
        // exactly two interactions were logged.
        Assert.Equal(2, Output.Split("Interact Customer").Length - 1);
        Assert.Equal(Customer.CustomerState.WaitingAwayFromCounter, customer.state);
        // Exact equality: the second interaction did not move the paper again.
        Assert.Equal(paper, customer.orderPaper.transform.position);
        Assert.Equal(managed + 1, SaveData.instance.playerStats.OrdersManaged.value);
    }

    [Fact]
    public void HudCountsDownAndPopupAndWarningFade()
    {
        Start("Level 1");
        Run("wait 1");
        Assert.Equal("5:00", Find<TMPro.TMP_Text>("HUD/Time").text);
        Assert.Equal("0 P", Find<TMPro.TMP_Text>("HUD/Points").text);
        Assert.Equal("- - -", Find<TMPro.TMP_Text>("HUD/Errors").text);
        Interact("Open Sign");
        Run("wait 4.5");
        // 4.5 s after opening the clock shows 4:55, again rounded down from 295.5.
        Assert.Equal("4:55", Find<TMPro.TMP_Text>("HUD/Time").text);

        NetworkCommands.instance.ShowNetworkPopup("Hello", 1);
        Run("wait 0.5");
        // Halfway through a one-second popup the alpha is mid fade-in.
        Assert.InRange(Alpha<PopupNotification>(), 0.3f, 0.7f);
        Run("wait 0.6");
        Assert.Equal("Hello", Find<PopupNotification>("Popup Notification").popupText.text);
        Assert.True(Alpha<PopupNotification>() > 0.9f);
        // A new popup while that one fades out fades in and out on its own.
        PopupNotification.instance.ShowPopup("Again", 0.3f);
        Run("wait 0.4");
        Assert.True(Alpha<PopupNotification>() > 0.8f);
        Run("wait 1.1");
        // About 1.5 s later both popups are fully faded out.
        Assert.Equal(0f, Alpha<PopupNotification>());

        var warning = Find<WarningText>("Warning Text");
        warning.ShowText("Wrong material", 2);
        Run("wait 0.5");
        Assert.Equal("Wrong material", warning.Text.text);
        Assert.True(warning.Text.color.a > 1f);
        Run("wait 1");
        // After 1.5 of the warning's 2 seconds the text is mid fade.
        Assert.InRange(warning.Text.color.a, 0.3f, 0.7f);
        Run("wait 0.6");
        // Past 2 seconds the warning clears its text to empty.
        Assert.Equal("", warning.Text.text);
    }
}
