//stand-in for the Unity engine: submeshes of a mesh, one triangle list for each material
using System;
using System.Linq;

namespace UnityEngine
{
	public partial class Mesh
	{
		int[][] submeshes = new int[0][];

		public int subMeshCount { get { return submeshes.Length; } set { Array.Resize(ref submeshes, value); } }

		//triangles holds all submeshes one after another, as in Unity
		public void SetTriangles(int[] tris, int submesh)
		{
			submeshes[submesh] = tris;
			triangles = submeshes.Where(s => s != null).SelectMany(s => s).ToArray();
		}
	}
}
