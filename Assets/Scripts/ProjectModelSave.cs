using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The project's .mesh files (binary: name, then counted vertices, normals and uv, then the number
/// of submeshes and each one's counted triangles) and its png textures.
/// </summary>
public class ProjectModelSave
{
	public static void WriteMesh(Mesh mesh, string file)
	{
		using (BinaryWriter w = new BinaryWriter(File.Create(file)))
		{
			w.Write(mesh.name);
			Write(w, mesh.vertices.SelectMany(v => new[] { v.x, v.y, v.z }).ToArray());
			Write(w, mesh.normals.SelectMany(v => new[] { v.x, v.y, v.z }).ToArray());
			Write(w, mesh.uv.SelectMany(v => new[] { v.x, v.y }).ToArray());
			w.Write(mesh.subMeshCount);
			for (int s = 0; s < mesh.subMeshCount; s++)
			{
				w.Write(mesh.GetTriangles(s).Length);
				foreach (int i in mesh.GetTriangles(s))
				{
					w.Write(i);
				}
			}
		}
	}
	
	//the mesh is named after its file, as SaveMeshesToProject renames it after writing
	public static Mesh ReadMesh(string file)
	{
		using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
		{
			Mesh m = new Mesh();
			r.ReadString();
			m.name = Path.GetFileNameWithoutExtension(file);
			float[] v = Read(r), n = Read(r), u = Read(r);
			m.vertices = Vectors(v);
			m.normals = Vectors(n);
			m.uv = Enumerable.Range(0, u.Length / 2).Select(i => new Vector2(u[i * 2], u[i * 2 + 1])).ToArray();
			m.subMeshCount = r.ReadInt32();
			for (int s = 0; s < m.subMeshCount; s++)
			{
				m.SetTriangles(Enumerable.Range(0, r.ReadInt32()).Select(i => r.ReadInt32()).ToArray(), s);
			}
			m.RecalculateBounds();
			return m;
		}
	}
	
	public static void WriteTexture(Texture2D texture, string file)
	{
		File.WriteAllBytes(file, texture.EncodeToPNG());
	}
	
	static void Write(BinaryWriter w, float[] f)
	{
		w.Write(f.Length);
		foreach (float x in f)
		{
			w.Write(x);
		}
	}
	
	static float[] Read(BinaryReader r)
	{
		return Enumerable.Range(0, r.ReadInt32()).Select(i => r.ReadSingle()).ToArray();
	}
	
	static Vector3[] Vectors(float[] f)
	{
		return Enumerable.Range(0, f.Length / 3).Select(i => new Vector3(f[i * 3], f[i * 3 + 1], f[i * 3 + 2])).ToArray();
	}
}
