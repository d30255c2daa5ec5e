//stand-in for the Unity engine: the asset bundle, whose format is Unity's own and isn't rebuilt; a bundle file holds one object named after the file, with a plain mesh and one material of that name
using System.IO;
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public Object mainAsset;
		Object[] loaded;

		//null when the file can't be read, as Unity
		public static AssetBundle CreateFromFile(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			string n = Path.GetFileNameWithoutExtension(path);
			GameObject go = new GameObject(n) { asset = true };
			Mesh mesh = new Mesh { name = n, vertices = new[] { Vector3.zero, new Vector3(1, 0, 0), Vector3.up }, uv = new[] { Vector2.zero, new Vector2(1, 0), new Vector2(0, 1) }, triangles = new[] { 0, 1, 2 } };
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
			Material mat = new Material(Shader.Find("Diffuse")) { name = n };
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			go.AddComponent<MeshRenderer>().sharedMaterials = new[] { mat };
			return new AssetBundle { name = n, mainAsset = go, loaded = new Object[] { go, mesh, mat } };
		}

		//frees the bundle; with true the objects loaded from it are destroyed too
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in loaded)
				{
					DestroyImmediate(o);
				}
			}
			mainAsset = null;
		}
	}
}
