/*
 * Syncs a Mirror networked rigidbody's transform, physics and colliders. Each public setter sends
 * a Command to the server, which broadcasts a ClientRpc that applies the change on clients. Only
 * the authority owner polls and sends its rotation. Position and rotation RPCs are ignored on that
 * owner, which already holds its own values.
 */
using System;
using UnityEngine;
using Mirror;

[RequireComponent (typeof (Rigidbody))]
public class NetworkMovable : NetworkBehaviour {

	[HideInInspector]
	public bool NetworkSynced = true;

	public Action OnAuthorityStart;

	

	/// <summary>
	/// Runs any callbacks queued on OnAuthorityStart once this client gains authority.
	/// </summary>
	public override void OnStartAuthority()
	{
		if(OnAuthorityStart!= null){
			OnAuthorityStart();
		}
	}

	[HideInInspector]
	public Quaternion lastRotation;

	public virtual void Start () {
		// Polls 60 times per second, starting immediately.
		InvokeRepeating("UpdateRotation", 0f, 1f / 60f);
	}

	void Update () {

		

	}

	public void SetPosition(Vector3 position){
		CmdSetPosition(position);
	}
	
	[Command]
	void CmdSetPosition(Vector3 position){
		RpcSetPosition(position);
	}

	[ClientRpc]
	void RpcSetPosition(Vector3 position){
		// The authority client is the source of this value, so it ignores the echo.
		if(hasAuthority){
			return;
		}
		transform.position = position;
	}

	
	public void UpdateRotation(){
		if(NetworkSynced){
			if(hasAuthority){
				SetRotation(transform.rotation);
			}
		}
	}

	public void SetRotation(Quaternion rotation){
		if(rotation == lastRotation){
			return;
		}
		CmdSetRotation(rotation);
	}
	
	[Command]
	void CmdSetRotation(Quaternion rotation){
		// The server applies the rotation itself before relaying it to clients.
		transform.rotation = rotation;
		RpcSetRotation(rotation);
		
	}

	[ClientRpc]
	void RpcSetRotation(Quaternion rotation){
		if(hasAuthority){
			return;
		}
		transform.rotation = rotation;
		lastRotation = transform.rotation;
	}

	public void SetTransform(Transform trans){
		CmdSetTransform(trans.position, trans.rotation, trans.localScale);
	}
	
	[Command]
	void CmdSetTransform(Vector3 position, Quaternion rotation, Vector3 localscale){
		
		RpcSetTransform(position, rotation, localscale);
		
	}
	
	[ClientRpc]
	void RpcSetTransform(Vector3 position, Quaternion rotation, Vector3 localscale){
		// Unlike the position and rotation RPCs, this applies on every client, including the
		// authority client.
		transform.position = position;
		transform.rotation = rotation;
		transform.localScale = localscale;
	}

	public void SetKinematic (bool enabled) {
		CmdSetKinematic(enabled);
	}

	[Command]
	public void CmdSetKinematic(bool enabled){
		RpcSetKinematic(enabled);
	}

	[ClientRpc]
	void RpcSetKinematic (bool enabled) {
		Rigidbody rb = GetComponent<Rigidbody>();
		rb.isKinematic = enabled;
	}

	//ForceMode force mode
	public void AddForce(Vector3 force, ForceMode forcemode)
	{
		CmdAddForce(force, forcemode);
	}
    
	[Command]
	public void CmdAddForce(Vector3 force, ForceMode forcemode){
		RpcAddForce(force, forcemode);
	}

	[ClientRpc]
	void RpcAddForce(Vector3 force, ForceMode forcemode){
		Rigidbody rb = GetComponent<Rigidbody>();		
		rb.AddForce(force, forcemode);
	}

	public void EnableCollider()
	{
		// Removing itself lets this run once when subscribed to OnAuthorityStart. Removing an
		// unsubscribed handler has no effect.
		OnAuthorityStart -= EnableCollider;
		CmdEnableCollider(true);
	}

	public void DisableCollider()
	{
		OnAuthorityStart -= DisableCollider;
		CmdEnableCollider(false);
	}
    
	[Command]
	void CmdEnableCollider(bool enabled){
		RpcEnableCollider(enabled);
	}

	[ClientRpc]
	void RpcEnableCollider(bool enabled){
		
		// Includes colliders on child objects. Trigger colliders keep their current state.
		Collider[] cols = GetComponentsInChildren<Collider>();
		foreach(Collider c in cols){
			if(!c.isTrigger){
				c.enabled = enabled;
			}
		}
	}
}
