/*
 * Turns a held crafting item into a readable book whose page flips stay in step across the
 * network. Picking it up stores the holder and redraws the pages. Once this client gains
 * authority, the book opens, binds the holder's left and right cycle inputs to page flips, and
 * tells other clients to redraw. Each flip runs on the local AutoFlip first, then a Command relays
 * it to a ClientRpc that replays it on every client except the one with authority. Dropping the
 * book redraws and resyncs the pages, unbinds the inputs and plays the close animation.
 */
using AK.Wwise;
using Cinemachine;
using InteractableOutline;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityEngine.EventSystems.StandaloneInputModule;

public class TutorialBook : CraftingItem
{

    public NetworkAnimator animator;

    public AutoFlip autoFlip;

    PlayerControl pc;

    public SpriteRenderer leftPicture;

    public SpriteRenderer rightPicture;

    public Canvas bookCanvas;

    public AK.Wwise.Event PageTurnEventSFX;

    bool OpeningBook;

    public override void Start()
    {

        InteractableOutline.Interactable.InitializeHighlight(gameObject);

        OnHold += PrepareToOpenBook;

        OnDropped += CloseBook;

        base.Start();

    }

    /// <summary>
    /// Opening is deferred through OpeningBook to OnStartAuthority, where this client can send the
    /// Command that resyncs other clients.
    /// </summary>
    public void PrepareToOpenBook(PlayerControl pc)
    {
        this.pc = pc;

        UpdatePageImages();



        OpeningBook = true;

    }

    public override void OnStartAuthority()
    {
        // Only opens the book if a hold set OpeningBook; authority gained any other way goes
        // straight to the base.
        if (OpeningBook)
        {
            CmdUpdatePageImages();
            OpenBook(pc);

            OpeningBook = false;
        }


        base.OnStartAuthority();
    }

    public void OpenBook(PlayerControl pc)
    {
        pc.OnLeftCycle += FlipPageLeft;
        pc.OnRightCycle += FlipPageRight;
        animator.SetTrigger("Open");
        PageTurnEventSFX?.Post(gameObject);
    }

    public void CloseBook(PlayerControl pc)
    {

        UpdatePageImages();

        CmdUpdatePageImages();

        //don't let the player continue to flip pages
        pc.OnLeftCycle -= FlipPageLeft;
        pc.OnRightCycle -= FlipPageRight;
        animator.SetTrigger("Close");
        PageTurnEventSFX?.Post(gameObject);
    }

    /// <summary>
    /// Shows the two pages facing the current page index: page 0 puts the background on the left,
    /// and a page equal to the page count puts it on the right. Example: with 4 pages and
    /// currentPage 2, the left shows bookPages[1] and the right shows bookPages[2].
    /// </summary>
    public void UpdatePageImages()
    {
        int page = autoFlip.ControledBook.currentPage;
        Sprite[] Pages = autoFlip.ControledBook.bookPages;
        leftPicture.sprite = (page == 0) ? autoFlip.ControledBook.background : Pages[page - 1];
        rightPicture.sprite = (page == Pages.Length) ? autoFlip.ControledBook.background : Pages[page];


    }

    [Command]
    public void CmdUpdatePageImages()
    {
        RpcUpdatePageImages();
    }

    [ClientRpc]
    public void RpcUpdatePageImages()
    {
        // The authority client has already drawn its pages locally, so only the other clients
        // redraw.
        if (!hasAuthority)
        {
            UpdatePageImages();
        }
    }

    /// <summary>
    /// Takes an int rather than a bool: 1 shows the canvas and hides the sprite pages, and any
    /// other value does the reverse.
    /// </summary>
    public void SetCanvas(int enabled)
    {
        bookCanvas.enabled = enabled == 1;
        SetImages((enabled == 1) ? 0 : 1);
    }

    public void SetImages(int enabled)
    {
        leftPicture.enabled = enabled == 1;
        rightPicture.enabled = enabled == 1;
    }


    public void FlipPageRight()
    {
        if (autoFlip.isActiveAndEnabled)
        {
            autoFlip.FlipRightPage();
            CmdFlipPage(true);
            PageTurnEventSFX?.Post(gameObject);
        }
    }

    public void FlipPageLeft()
    {
        if (autoFlip.isActiveAndEnabled)
        {
            autoFlip.FlipLeftPage();
            CmdFlipPage(false);
            PageTurnEventSFX?.Post(gameObject);
        }
    }

    [Command]
    public void CmdFlipPage(bool right)
    {
        RpcFlipPage(right);
    }

    [ClientRpc]
    public void RpcFlipPage(bool right)
    {
        // The sender already flipped locally in FlipPageRight or FlipPageLeft, so skipping here
        // avoids a double flip.
        if (hasAuthority)
        {
            return;
        }

        if (right)
        {
            autoFlip.FlipRightPage();
        }
        else
        {
            autoFlip.FlipLeftPage();
        }

    }

    private void OnDestroy()
    {
        // Detaches from the hold and drop events subscribed in Start.
        OnHold -= PrepareToOpenBook;

        OnDropped -= CloseBook;
    }
}
