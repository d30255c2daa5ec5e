using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The assets of the open project, shared by the loaders and the project save.
/// </summary>
public class AssetManager
{
	public class OrigTextureProps
	{
		public Texture texture;
		public TextureWrapMode wrap;
	}
	
	public static List<string> UsedAssetBundles = new List<string>();
	public static List<Mesh> UserMesh = new List<Mesh>();
	public static List<Texture2D> UserTexture = new List<Texture2D>();
	public static List<Material> UserMaterial = new List<Material>();
	public static List<Texture2D> Gobos = new List<Texture2D>();
	public static List<Material> OriginalMaterials = new List<Material>();
	public static List<OrigTextureProps> TextureProps = new List<OrigTextureProps>();
	public static List<Object> ProjectPrefabs = new List<Object>();
	public static Texture2D CurrentImageToSave;
	
	//frees the assets that nothing uses any more
	public static void CleanUp()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
