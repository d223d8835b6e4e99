using System;
using System.Collections.Generic;
using UnityEngine;

public class UISpawner : MonoBehaviour
{
	private void Awake()
	{
		bool flag = UISpawner.instance == null;
		if (flag)
		{
			UISpawner.instance = this;
		}
		else
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	private void Update()
	{
		bool flag = this.targetIndicators.Count > 0;
		if (flag)
		{
			foreach (TargetIndicator targetIndicator in this.targetIndicators)
			{
				targetIndicator.UpdateIndicator();
			}
		}
	}

	public GameObject SpawnOptionsWheel(CraftingStation ws, GameObject argument, GameObject caller)
	{
		GameObject wheel = UnityEngine.Object.Instantiate<GameObject>(this.WheelPrefab, ws.transform.Find("Canvas").transform);
		OptionWheel optionWheel = wheel.GetComponent<OptionWheel>();
		ws.transform.Find("Canvas").transform.position = caller.GetComponent<PlayerControl>().hit.point;
		RectTransform rectTransform = optionWheel.GetComponent<RectTransform>();
		rectTransform.localScale = rectTransform.localScale * 0.003f;
		Transform transform = ws.transform.Find("Canvas").transform;
		transform.LookAt(2f * transform.position - caller.GetComponent<PlayerMovement>().Head.transform.position);
		optionWheel.SpawnButtons(ws, argument, caller);
		return wheel;
	}

	public TargetIndicator AddTargetIndicator(GameObject target, Vector3 offset, Color color, Sprite sprite = null)
	{
		TargetIndicator indicator = UnityEngine.Object.Instantiate<GameObject>(this.WarningIndicatorPrefab, base.GetComponent<Canvas>().transform).GetComponent<TargetIndicator>();
		indicator.transform.localPosition += new Vector3(-5000f, -5000f);
		indicator.InitializeIndicator(target, Camera.main, base.GetComponent<Canvas>(), offset, color, sprite);
		this.targetIndicators.Add(indicator);
		return indicator;
	}

	public TargetIndicator AddTargetIndicator(GameObject target, Vector3 offset, Color color, string text)
	{
		TargetIndicator indicator = UnityEngine.Object.Instantiate<GameObject>(this.WarningIndicatorPrefab, base.GetComponent<Canvas>().transform).GetComponent<TargetIndicator>();
		indicator.transform.localPosition += new Vector3(-5000f, -5000f);
		indicator.InitializeIndicator(target, Camera.main, base.GetComponent<Canvas>(), offset, color, text);
		this.targetIndicators.Add(indicator);
		return indicator;
	}

	public void RemoveTargetIndicator(TargetIndicator indicator)
	{
		this.targetIndicators.Remove(indicator);
		UnityEngine.Object.Destroy(indicator.gameObject);
	}

	public static UISpawner instance;

	public GameObject WheelPrefab;

	public GameObject WarningIndicatorPrefab;

	public GameObject OrderUIPrefab;

	private List<TargetIndicator> targetIndicators = new List<TargetIndicator>();
}
