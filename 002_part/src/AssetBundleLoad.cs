using UnityEngine;

public class AssetBundleLoad : MonoBehaviour
{
	public string BundlePath;
	public bool InstantiateGO;
}
