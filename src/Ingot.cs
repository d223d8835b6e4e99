/*
 * A RefinedMaterial that adds no members of its own.
 */
using Mirror;
using UnityEngine;

public class Ingot : RefinedMaterial
{
}
