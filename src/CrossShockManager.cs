using UnityEngine;
using System;
using System.Collections.Generic;

// Partner-app ads ("free gems" for installing a partner app). No partner service answers here, so
// the list always loads empty.
public class CrossShockManager : MonoBehaviour
{
	public class AdItem
	{
		public string Name = string.Empty;
		public string Introduce = string.Empty;
		public string AppKey = string.Empty;
		public Texture Texture;
	}

	public List<AdItem> AdList = new List<AdItem>();

	public event Action OnLoadComplite;

	public virtual void Initialize()
	{
		AdList.Clear();
	}

	public virtual void Delete()
	{
		AdList.Clear();
	}

	public void Get_GetList()
	{
		AdList.Clear();

		if (OnLoadComplite != null)
			OnLoadComplite();
	}

	public void Get_Click(string appKey)
	{
		Debug.Log("CrossShock click => " + appKey);
	}

	public void Get_RewardCheck(int type)
	{
		Debug.Log("CrossShock reward check => " + type + " (no partner service)");
	}
}
