using UnityEngine;
using System.Collections.Generic;

public class ResLoadManager : MonoBehaviour
{
	bool _loadedResource = false;

	// Set by ReadDataManager when the PatchAC table on the server is newer than the local one.
	public bool hasNewPatch = false;

	public bool LoadedResource
	{
		get
		{
			return _loadedResource;
		}
	}

	public virtual void Initialize()
	{
		_loadedResource = false;
		hasNewPatch = false;
	}

	public virtual void Delete()
	{
	}

	// Runs once every data table is in. Each bundle listed by PatchAB fills the second half of the
	// title progress bar; the bundles hold art only, which resolves by name here, so each one is
	// done at once.
	public void StartDownloadAssetBundle()
	{
		List<string> bundles = new List<string>(PatchAssetBundle.PatchABInfos.Keys);
		int total = bundles.Count;

		for (int i = 0; i < total; i++)
		{
			if (CFunc.isWebLog)
				Debug.Log("AssetBundle => " + bundles[i] + " ver." + PatchAssetBundle.PatchABInfos[bundles[i]]);

			UITitleLoading.SetProgressValue(0.5f + ((float)(i + 1) / (float)total) / 2f, UITitleLoading.LoadingType.Resouce);
		}

		UITitleLoading.SetProgressValue(1f, UITitleLoading.LoadingType.Resouce);
		_loadedResource = true;
	}

	static string GetPath(EUtil.AssetBundleData bundle, string name)
	{
		return bundle.ToString() + "/" + name;
	}

	public Texture ResourceLoadAssetBundleTexture(EUtil.AssetBundleData bundle, string name)
	{
		return Resources.Load(GetPath(bundle, name), typeof(Texture2D)) as Texture2D;
	}

	public AudioClip ResourceLoadAssetBundleClip(EUtil.AssetBundleData bundle, string name)
	{
		return Resources.Load(GetPath(bundle, name), typeof(AudioClip)) as AudioClip;
	}

	// Callers place, rename and destroy what they get, so it is an instance of the model.
	public GameObject ResourceLoadAssetBundle(EUtil.AssetBundleData bundle, string name)
	{
		Object prefab = Resources.Load(GetPath(bundle, name), typeof(GameObject));
		if (prefab == null)
			return null;

		GameObject go = Instantiate(prefab) as GameObject;
		go.name = name;
		return go;
	}
}
