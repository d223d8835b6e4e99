/*
 * Turns a held raw material into a refined one over a ten-second timer. Interacting while holding
 * an item looks up the matching recipe, destroys the held object on the caller's client, and
 * starts crafting through a command and ClientRpc, so every client shows the leather mesh and runs
 * the timer. Interacting with an empty hand once the state is Finished resets the station on all
 * clients and has the caller's client spawn the result, which CompleteRefining puts in hand.
 * craftingState moves Ready, Crafting, Finished, then back to Ready, and gates both paths.
 */
using System;
using Mirror;
using UnityEngine;

public class TanningRack : RefiningStation
{
	public override void Start()
	{
		base.Start();
		LeatherMesh.SetActive(false);
		VFX.SetActive(false);
		// Runs the authority setup one frame's duration later, by method name; the string must
		// match InitializeTanningRack.
		Invoke("InitializeTanningRack", Time.deltaTime);
	}

	private void InitializeTanningRack()
	{
		if (isServer)
		{
			// The first room player's connection gets authority, which the plain Command methods
			// below need, since Mirror Commands require authority by default.
			GetComponent<NetworkIdentity>().AssignClientAuthority(GameNetworkManager.instance.RoomPlayers[0].GetComponent<NetworkIdentity>().connectionToClient);
		}
	}

	public override void OnStartAuthority()
	{
		base.OnStartAuthority();
	}

	public override GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
	{
		if (caller != null && parameters != null && parameters[0] != null)
		{
			Argument = parameters[0];
			// In any state other than Ready the item is refused with a warning and stays in hand.
			if (craftingState != CraftingState.Ready)
			{
				NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Must have an empty hand to pick it up", 1f);
				return null;
			}
			if (Argument.GetComponent<RawMaterial>() != null)
			{
				// The first recipe whose ingredient matches wins; later recipes with the same
				// ingredient are never reached.
				foreach (TanningRecipe recipe in recipes)
				{
					if (Argument.GetComponent<RawMaterial>().materialType == recipe.ingredient)
					{
						result = recipe.result;
						DestroyHoldObject(caller.GetComponent<NetworkIdentity>().connectionToClient);
						InitiateCrafting(result);
						UpdateRefiningStat(caller.GetComponent<NetworkIdentity>().connectionToClient);
						return null;
					}
				}
				NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "You're not supposed to use that here", 1f);
			}
			else
			{
				NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Not a valid material type", 1f);
			}
		}
		else
		{
			// With an empty hand, or null parameters, only a Finished rack reacts; in Ready or
			// Crafting nothing happens.
			if (craftingState == CraftingState.Finished)
			{
				FinishCrafting();
				GenerateResult(caller.GetComponent<NetworkIdentity>().connectionToClient);
			}
		}
		return null;
	}

	[TargetRpc]
	public void GenerateResult(NetworkConnection caller)
	{
		// Runs on the caller's client; subscribing before spawning lets CompleteRefining receive
		// the generated object, and the enum name is passed as the material key.
		ItemGeneration itemGeneration = caller.identity.GetComponent<ItemGeneration>();
		itemGeneration.OnMaterialGenerated += CompleteRefining;
		itemGeneration.SpawnLeatherMaterial(result.ToString());
	}

	public void InitiateCrafting(RefinedMaterialType r)
	{
		CmdInitiateCrafting(r);
	}

	[Command]
	private void CmdInitiateCrafting(RefinedMaterialType r)
	{
		RpcInitiateCrafting(r);
	}

	[ClientRpc]
	private void RpcInitiateCrafting(RefinedMaterialType r)
	{
		// Setting result on every client means the client that later runs GenerateResult spawns
		// the right material.
		result = r;
		LeatherMesh.SetActive(true);
		LeatherMesh.GetComponent<Renderer>().material = rawDeerSkin;
		StartCoroutine(CraftTimer());
	}

	public void FinishCrafting()
	{
		CmdFinishCrafting();
	}

	[Command]
	private void CmdFinishCrafting()
	{
		RpcFinishCrafting();
	}

	[ClientRpc]
	private void RpcFinishCrafting()
	{
		LeatherMesh.SetActive(false);
		VFX.SetActive(false);
		craftingState = CraftingState.Ready;
	}

	public void CompleteRefining(GameObject material)
	{
		// Unsubscribes first so later generations don't call this handler; a null material leaves
		// the hand empty.
		NetworkCommands.instance.GetComponent<ItemGeneration>().OnMaterialGenerated -= CompleteRefining;
		if (material != null)
		{
			NetworkCommands.instance.GetComponent<PlayerControl>().HoldGameObject(material);
		}
	}

	private System.Collections.IEnumerator CraftTimer()
	{
		// Each client runs its own timer, so state changes are timed locally, not synced.
		craftingState = CraftingState.Crafting;
		yield return new WaitForSeconds(10f);
		craftingState = CraftingState.Finished;
		LeatherMesh.GetComponent<Renderer>().material = deerSkin;
		VFX.SetActive(true);
	}

	public GameObject Argument;

	public GameObject LeatherMesh;

	public GameObject VFX;

	public UnityEngine.Material rawDeerSkin;

	public UnityEngine.Material deerSkin;

	public CraftingState craftingState;

	public TanningRecipe[] recipes;

	public RefinedMaterialType result;

	[Serializable]
	public class TanningRecipe
	{
		public RawMaterialType ingredient;

		public RefinedMaterialType result;
	}
}
