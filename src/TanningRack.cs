using System;
using Mirror;
using UnityEngine;

public class TanningRack : RefiningStation
{
	public override void Start()
	{
		base.Start();
		this.LeatherMesh.SetActive(false);
		this.VFX.SetActive(false);
		base.Invoke("InitializeTanningRack", Time.deltaTime);
	}

	private void InitializeTanningRack()
	{
		if (base.isServer)
		{
			base.GetComponent<NetworkIdentity>().AssignClientAuthority(GameNetworkManager.instance.RoomPlayers[0].GetComponent<NetworkIdentity>().connectionToClient);
		}
	}

	public override void OnStartAuthority()
	{
		base.OnStartAuthority();
	}

	public override GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0)
	{
		bool flag = caller != null && parameters != null && parameters[0] != null;
		if (flag)
		{
			this.Argument = parameters[0];
			bool flag2 = this.craftingState != CraftingState.Ready;
			if (flag2)
			{
				NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Must have an empty hand to pick it up", 1f);
				return null;
			}
			bool flag3 = this.Argument.GetComponent<RawMaterial>() != null;
			if (flag3)
			{
				TanningRack.TanningRecipe[] array = this.recipes;
				for (int i = 0; i < array.Length; i++)
				{
					TanningRack.TanningRecipe recipe = array[i];
					bool flag4 = this.Argument.GetComponent<RawMaterial>().materialType == recipe.ingredient;
					if (flag4)
					{
						this.result = recipe.result;
						this.DestroyHoldObject(caller.GetComponent<NetworkIdentity>().connectionToClient);
						this.InitiateCrafting(this.result);
						base.UpdateRefiningStat(caller.GetComponent<NetworkIdentity>().connectionToClient);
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
			bool flag5 = this.craftingState == CraftingState.Finished;
			if (flag5)
			{
				this.FinishCrafting();
				this.GenerateResult(caller.GetComponent<NetworkIdentity>().connectionToClient);
			}
		}
		return null;
	}

	[TargetRpc]
	public void GenerateResult(NetworkConnection caller)
	{
		ItemGeneration itemGeneration = caller.identity.GetComponent<ItemGeneration>();
		itemGeneration.OnMaterialGenerated += this.CompleteRefining;
		caller.identity.GetComponent<ItemGeneration>().SpawnLeatherMaterial(this.result.ToString());
	}

	public void InitiateCrafting(RefinedMaterialType r)
	{
		this.CmdInitiateCrafting(r);
	}

	[Command]
	private void CmdInitiateCrafting(RefinedMaterialType r)
	{
		this.RpcInitiateCrafting(r);
	}

	[ClientRpc]
	private void RpcInitiateCrafting(RefinedMaterialType r)
	{
		this.result = r;
		this.LeatherMesh.SetActive(true);
		this.LeatherMesh.GetComponent<Renderer>().material = this.rawDeerSkin;
		base.StartCoroutine(this.CraftTimer());
	}

	public void FinishCrafting()
	{
		this.CmdFinishCrafting();
	}

	[Command]
	private void CmdFinishCrafting()
	{
		this.RpcFinishCrafting();
	}

	[ClientRpc]
	private void RpcFinishCrafting()
	{
		this.LeatherMesh.SetActive(false);
		this.VFX.SetActive(false);
		this.craftingState = CraftingState.Ready;
	}

	public void CompleteRefining(GameObject material)
	{
		NetworkCommands.instance.GetComponent<ItemGeneration>().OnMaterialGenerated -= this.CompleteRefining;
		bool flag = material != null;
		if (flag)
		{
			NetworkCommands.instance.GetComponent<PlayerControl>().HoldGameObject(material);
		}
	}

	private System.Collections.IEnumerator CraftTimer()
	{
		this.craftingState = CraftingState.Crafting;
		yield return new WaitForSeconds(10f);
		this.craftingState = CraftingState.Finished;
		this.LeatherMesh.GetComponent<Renderer>().material = this.deerSkin;
		this.VFX.SetActive(true);
		yield break;
	}

	public GameObject Argument;

	public GameObject LeatherMesh;

	public GameObject VFX;

	public UnityEngine.Material rawDeerSkin;

	public UnityEngine.Material deerSkin;

	public CraftingState craftingState;

	public TanningRack.TanningRecipe[] recipes;

	public RefinedMaterialType result;

	[Serializable]
	public class TanningRecipe
	{
		public RawMaterialType ingredient;

		public RefinedMaterialType result;
	}
}
