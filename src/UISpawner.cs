using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Single shared spawner for UI. It places option wheels on a crafting station's "Canvas" child at
/// the caller's hit point, and adds target indicators under its own Canvas. Indicators are kept in
/// a list and refreshed each frame, so RemoveTargetIndicator is the way to take one out of both the
/// list and the scene.
/// </summary>
public class UISpawner : MonoBehaviour
{
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			// Only the extra component is destroyed, not its GameObject.
			Destroy(this);
		}
	}

	private void Update()
	{
		if (targetIndicators.Count > 0)
		{
			// Adding or removing indicators from inside UpdateIndicator would make this
			// enumeration throw.
			foreach (TargetIndicator targetIndicator in targetIndicators)
			{
				targetIndicator.UpdateIndicator();
			}
		}
	}

	public GameObject SpawnOptionsWheel(CraftingStation ws, GameObject argument, GameObject caller)
	{
		// The station must have a child named "Canvas"; the wheel is parented to it, and the
		// canvas itself is moved.
		GameObject wheel = Instantiate(WheelPrefab, ws.transform.Find("Canvas").transform);
		OptionWheel optionWheel = wheel.GetComponent<OptionWheel>();
		ws.transform.Find("Canvas").transform.position = caller.GetComponent<PlayerControl>().hit.point;
		RectTransform rectTransform = optionWheel.GetComponent<RectTransform>();
		// Shrinks the wheel to world size, e.g. a scale of 1 becomes 0.003.
		rectTransform.localScale = rectTransform.localScale * 0.003f;
		Transform canvasTransform = ws.transform.Find("Canvas").transform;
		// Aims at the head's position reflected through the canvas, so the canvas faces directly
		// away from the head; e.g. canvas at (0,0,0) and head at (0,0,-2) give a target of
		// (0,0,2).
		canvasTransform.LookAt(2f * canvasTransform.position - caller.GetComponent<PlayerMovement>().Head.transform.position);
		optionWheel.SpawnButtons(ws, argument, caller);
		return wheel;
	}

	public TargetIndicator AddTargetIndicator(GameObject target, Vector3 offset, Color color, Sprite sprite = null)
	{
		TargetIndicator indicator = Instantiate(WarningIndicatorPrefab, GetComponent<Canvas>().transform).GetComponent<TargetIndicator>();
		// Moves the new indicator (-5000, -5000) in canvas local units, away from the visible
		// area.
		indicator.transform.localPosition += new Vector3(-5000f, -5000f);
		indicator.InitializeIndicator(target, Camera.main, GetComponent<Canvas>(), offset, color, sprite);
		targetIndicators.Add(indicator);
		return indicator;
	}

	/// <summary>
	/// Same as the sprite overload but labels the indicator with text.
	/// </summary>
	public TargetIndicator AddTargetIndicator(GameObject target, Vector3 offset, Color color, string text)
	{
		TargetIndicator indicator = Instantiate(WarningIndicatorPrefab, GetComponent<Canvas>().transform).GetComponent<TargetIndicator>();
		indicator.transform.localPosition += new Vector3(-5000f, -5000f);
		indicator.InitializeIndicator(target, Camera.main, GetComponent<Canvas>(), offset, color, text);
		targetIndicators.Add(indicator);
		return indicator;
	}

	public void RemoveTargetIndicator(TargetIndicator indicator)
	{
		// Destroy still runs if the indicator was not in the list.
		targetIndicators.Remove(indicator);
		Destroy(indicator.gameObject);
	}

	public static UISpawner instance;

	public GameObject WheelPrefab;

	public GameObject WarningIndicatorPrefab;

	public GameObject OrderUIPrefab;

	private List<TargetIndicator> targetIndicators = new List<TargetIndicator>();
}
