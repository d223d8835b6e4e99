/*
 * Hold and drop contract: each call takes the acting object and returns a GameObject.
 */
using UnityEngine;

public interface IHoldable
{
    GameObject Hold(GameObject caller);
    GameObject Drop(GameObject caller);
}
