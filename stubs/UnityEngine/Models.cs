//stand-in for the Unity engine: submeshes of a mesh, one triangle list for each material
using System;
using System.Linq;

namespace UnityEngine
{
	public partial class Mesh
	{
		int[][] submeshes = new int[0][];
		int[] all = new int[0];

		public int subMeshCount { get { return submeshes.Length; } set { Array.Resize(ref submeshes, value); } }

		//triangles holds all submeshes one after another; set directly, they are the one submesh, as in Unity
		public int[] triangles { get { return all; } set { all = value; submeshes = new[] { value }; } }

		public void SetTriangles(int[] tris, int submesh)
		{
			submeshes[submesh] = tris;
			all = submeshes.Where(s => s != null).SelectMany(s => s).ToArray();
		}

		public int[] GetTriangles(int submesh)
		{
			return submeshes[submesh] ?? new int[0];
		}
	}
}
