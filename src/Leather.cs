/*
 * Refined material type with no behaviour of its own.
 */
using UnityEngine;

public class Leather : RefinedMaterial
{

}
