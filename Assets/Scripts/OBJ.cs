using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Imports the OBJ file at objPath, in its Start, into child objects: one for each o/g group, or
/// one in all with FileIO.EnforceSingleObj; a submesh for each material of the .mtl. The model is
/// scaled into FileIO.ModelMinSize..ModelMaxSize, given colliders and saved into the project
/// when asked, then the load ends through FileIO.Loaded. DAE reads COLLADA the same way.
/// </summary>
public class OBJ : MonoBehaviour
{
	public string objPath;
	public bool MakeCollider;
	public bool SaveToProject;
	
	//the objects made, and the textures loaded by file
	protected List<GameObject> made = new List<GameObject>();
	Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
	
	//a group or node: its materials and the triangle corners for each of them
	protected class Part
	{
		public string name;
		public List<Material> mats = new List<Material>();
		public List<List<int[]>> subs = new List<List<int[]>>();
		
		public List<int[]> Sub(Material m)
		{
			if (!mats.Contains(m))
			{
				mats.Add(m);
				subs.Add(new List<int[]>());
			}
			return subs[mats.IndexOf(m)];
		}
	}
	
	void Start()
	{
		try
		{
			Read();
		}
		catch (Exception e)
		{
			Debug.Log("Cannot import " + objPath + ": " + e.Message);
			made.Clear();
		}
		
		if (made.Count == 0)
		{
			Destroy(gameObject);
			FileIO.Loaded(false);
			return;
		}
		
		//the largest extent of all meshes is brought into the size range
		Vector3 lo = Vector3.one * float.MaxValue, hi = -lo;
		foreach (GameObject go in made)
		{
			Mesh m = go.GetComponent<MeshFilter>().sharedMesh;
			lo = Vector3.Min(lo, m.bounds.min);
			hi = Vector3.Max(hi, m.bounds.max);
			if (MakeCollider)
			{
				go.AddComponent<MeshCollider>().sharedMesh = m;
			}
		}
		float size = Math.Max(hi.x - lo.x, Math.Max(hi.y - lo.y, hi.z - lo.z));
		if (size > FileIO.ModelMaxSize || size < FileIO.ModelMinSize)
		{
			transform.localScale = Vector3.one * (size > FileIO.ModelMaxSize ? FileIO.ModelMaxSize : FileIO.ModelMinSize) / size;
		}
		
		FileIO.LastLoaded = made.ToArray();
		if (SaveToProject)
		{
			FileIO.SaveTexturesToProject(textures.Values.ToArray(), false, true);
			FileIO.SaveMeshesToProject(FileIO.LastLoaded, false);
			FileIO.SaveMaterialsToProject(FileIO.LastLoaded, false);
		}
		Destroy(this);
		FileIO.Loaded(true);
	}
	
	protected virtual void Read()
	{
		//positions, uvs and normals
		List<Vector3>[] lists = { new List<Vector3>(), new List<Vector3>(), new List<Vector3>() };
		List<Part> parts = new List<Part>();
		Dictionary<string, Material> mtl = new Dictionary<string, Material>();
		Material def = Mat(name), mat = def;
		string group = name;
		List<int[]> sub = null;
		
		foreach (string line in File.ReadAllLines(objPath))
		{
			string[] w = Words(line);
			string key = w.Length > 0 ? w[0] : string.Empty;
			int a = Array.IndexOf(new string[] { "v", "vt", "vn" }, key);
			if (a >= 0)
			{
				lists[a].Add(new Vector3(F(w[1]), F(w[2]), a == 1 ? 0 : F(w[3])));
			}
			else if (key == "f")
			{
				if (sub == null)
				{
					Part p = parts.Find(x => x.name == group);
					if (p == null)
					{
						p = new Part { name = group };
						parts.Add(p);
					}
					sub = p.Sub(mat);
				}
				Fan(sub, w.Skip(1).Select(c => Corner(c, lists)).ToArray());
			}
			else if (key == "o" || key == "g")
			{
				group = FileIO.EnforceSingleObj || w.Length < 2 ? group : w[1];
				sub = null;
			}
			else if (key == "usemtl")
			{
				mat = mtl.ContainsKey(w[1]) ? mtl[w[1]] : def;
				sub = null;
			}
			else if (key == "mtllib")
			{
				ReadMtl(FileIO.ResolvePath(w[1], Path.GetDirectoryName(objPath), false), mtl);
			}
		}
		
		foreach (Part p in parts)
		{
			Make(p, lists);
		}
	}
	
	//the materials of a .mtl file, when it is found
	void ReadMtl(string file, Dictionary<string, Material> mtl)
	{
		Material m = null;
		foreach (string line in file == string.Empty ? new string[0] : File.ReadAllLines(file))
		{
			string[] w = Words(line);
			switch (w.Length > 1 ? w[0].ToLower() : string.Empty)
			{
				case "newmtl":
					m = mtl[w[1]] = Mat(w[1]);
					break;
				case "kd":
					m.color = new Color(F(w[1]), F(w[2]), F(w[3]));
					break;
				case "map_kd":
					m.SetTexture("_MainTex", Tex(w[w.Length - 1], false));
					break;
				case "bump":
				case "map_bump":
					m.shader = Shader.Find("Bumped Diffuse");
					m.SetTexture("_BumpMap", Tex(w[w.Length - 1], true));
					break;
			}
		}
	}
	
	//v/vt/vn of a face corner as 0-based indices, -1 when absent; negative ones count back from the end
	static int[] Corner(string s, List<Vector3>[] lists)
	{
		string[] p = s.Split('/');
		int[] c = { -1, -1, -1 };
		for (int i = 0; i < p.Length; i++)
		{
			if (p[i] != string.Empty)
			{
				int k = int.Parse(p[i]);
				c[i] = k < 0 ? lists[i].Count + k : k - 1;
			}
		}
		return c;
	}
	
	//a polygon as a fan of triangles, wound the other way for the left-handed engine
	protected static void Fan(List<int[]> sub, int[][] c)
	{
		for (int i = 2; i < c.Length; i++)
		{
			sub.AddRange(new int[][] { c[0], c[i], c[i - 1] });
		}
	}
	
	//a child object with a mesh of one vertex per distinct corner, x mirrored for the left-handed engine
	protected void Make(Part p, List<Vector3>[] lists)
	{
		Dictionary<string, int> index = new Dictionary<string, int>();
		List<Vector3>[] verts = { new List<Vector3>(), new List<Vector3>(), new List<Vector3>() };
		bool nonormals = false;
		Mesh mesh = new Mesh();
		mesh.name = p.name;
		int[][] tris = p.subs.Select(sub => sub.Select(c =>
		{
			string key = c[0] + "/" + c[1] + "/" + c[2];
			if (!index.ContainsKey(key))
			{
				index[key] = verts[0].Count;
				for (int i = 0; i < 3; i++)
				{
					Vector3 v = c[i] < 0 ? Vector3.zero : lists[i][c[i]];
					verts[i].Add(i == 1 ? v : new Vector3(-v.x, v.y, v.z));
				}
				nonormals |= c[2] < 0;
			}
			return index[key];
		}).ToArray()).ToArray();
		mesh.vertices = verts[0].ToArray();
		mesh.uv = verts[1].Select(v => new Vector2(v.x, v.y)).ToArray();
		mesh.normals = verts[2].ToArray();
		mesh.subMeshCount = tris.Length;
		for (int i = 0; i < tris.Length; i++)
		{
			mesh.SetTriangles(tris[i], i);
		}
		if (nonormals)
		{
			mesh.RecalculateNormals();
		}
		mesh.RecalculateBounds();
		
		GameObject go = new GameObject(p.name);
		go.transform.SetParent(transform, false);
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().sharedMaterials = p.mats.ToArray();
		made.Add(go);
	}
	
	protected static Material Mat(string name)
	{
		return new Material(Shader.Find("Diffuse")) { name = name };
	}
	
	//a texture file found beside the model, loaded once; a bump map's heights are made into normals
	protected Texture2D Tex(string file, bool bump)
	{
		string f = FileIO.ResolvePath(file, Path.GetDirectoryName(objPath), false);
		if (f == string.Empty)
		{
			return null;
		}
		if (!textures.ContainsKey(f + bump))
		{
			Texture2D t = new Texture2D(2, 2, TextureFormat.ARGB32, bump ? FileIO.MipmapBump : FileIO.Mipmapping);
			t.LoadImage(File.ReadAllBytes(f));
			t.name = Path.GetFileNameWithoutExtension(f);
			if (bump)
			{
				Color[] n = new Color[t.width * t.height];
				for (int i = 0; i < n.Length; i++)
				{
					int x = i % t.width, y = i / t.width;
					Vector3 d = new Vector3(H(t, x - 1, y) - H(t, x + 1, y), H(t, x, y - 1) - H(t, x, y + 1), 1 / FileIO.ImportBumpStrength).normalized * 0.5f;
					//x in red and alpha, so that both plain and packed normal maps read it
					n[i] = new Color(d.x + 0.5f, d.y + 0.5f, d.z + 0.5f, d.x + 0.5f);
				}
				t.SetPixels(n);
			}
			t.Apply(true);
			textures[f + bump] = t;
		}
		return textures[f + bump];
	}
	
	static float H(Texture2D t, int x, int y)
	{
		Color c = t.GetPixel(x, y);
		return (c.r + c.g + c.b) / 3;
	}
	
	protected static float F(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
	
	protected static string[] Words(string s)
	{
		return s.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
	}
}
