// Stand-in for the page-curl book (Book, AutoFlip): the book's pages and current page; AutoFlip turns a spread
// (two pages) at once, within the book. Nothing is drawn or animated.
using UnityEngine;

public class Book : MonoBehaviour
{
    public Sprite background;
    public Sprite[] bookPages = new Sprite[0];
    public int currentPage;
    public int TotalPageCount => bookPages.Length;
}

public class AutoFlip : MonoBehaviour
{
    public Book ControledBook;

    void Start()
    {
        if (!ControledBook) ControledBook = GetComponent<Book>();
    }

    public void FlipRightPage()
    {
        if (ControledBook.currentPage >= ControledBook.TotalPageCount) return;
        ControledBook.currentPage += 2;
    }

    public void FlipLeftPage()
    {
        if (ControledBook.currentPage <= 0) return;
        ControledBook.currentPage -= 2;
    }
}
