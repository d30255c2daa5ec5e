using UnityEngine;

/// <summary>
/// Loads a library bundle (BundlePath) on the frame after it is added; with InstantiateGO its object is copied under this one.
/// </summary>
public class AssetBundleLoad : MonoBehaviour
{
	public string BundlePath;
	public bool InstantiateGO;
	
	void Start()
	{
		AssetBundle ab = AssetBundle.CreateFromFile(BundlePath);
		if(ab == null)
		{
			Destroy(gameObject);
			FileIO.Loaded(false);
			return;
		}
		if(InstantiateGO)
		{
			GameObject go = (GameObject)Instantiate(ab.mainAsset);
			go.transform.SetParent(transform, false);
			go.name = ab.mainAsset.name + FileIO.ABPrefabName;
			
			//the copy's own materials, kept through the bundle's unloading and shared with the project
			Material[] mats = go.renderer.materials;
			FileIO.BackUpInternalMats(mats);
			ab.Unload(false);
			FileIO.RestoreInternalMats(mats);
			FileIO.AllUniqueAssetsToManager(mats, go, false);
			FileIO.LastLoaded = new GameObject[] { go };
		}
		else
		{
			ab.Unload(false);
		}
		FileIO.RegisterLoadedAsset(BundlePath);
		FileIO.Loaded(true);
	}
}
