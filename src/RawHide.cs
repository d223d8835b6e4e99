/*
 * Raw material subtype that adds nothing to RawMaterial.
 */
using UnityEngine;

public class RawHide : RawMaterial {
}
