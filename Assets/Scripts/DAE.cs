using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Imports a COLLADA 1.4 file like OBJ does: each visual scene node with an instance_geometry
/// becomes a child object, the node transforms baked into its mesh, with Z_UP turned to Y up and
/// the asset unit applied; bound materials take the effect's diffuse colour or texture.
/// </summary>
public class DAE : OBJ
{
	XNamespace ns;
	Dictionary<string, XElement> ids;
	Dictionary<string, Material> mats = new Dictionary<string, Material>();
	static Vector3 X = new Vector3(1, 0, 0), Y = Vector3.up, Z = Vector3.forward;
	
	protected override void Read()
	{
		XElement doc = XDocument.Load(objPath).Root;
		ns = doc.Name.Namespace;
		ids = doc.Descendants().Where(e => e.Attribute("id") != null).ToDictionary(e => e.Attribute("id").Value);
		XElement unit = doc.Descendants(ns + "unit").FirstOrDefault();
		float u = unit == null ? 1 : F(unit.Attribute("meter").Value);
		bool zup = doc.Descendants(ns + "up_axis").Any(e => e.Value.Trim() == "Z_UP");
		foreach (XElement n in doc.Descendants(ns + "visual_scene").First().Elements(ns + "node"))
		{
			Node(n, Basis(X * u, (zup ? -Z : Y) * u, (zup ? Y : Z) * u, Vector3.zero));
		}
	}
	
	//m is the parent's matrix, which the node's transforms follow in order
	void Node(XElement node, float[] m)
	{
		foreach (XElement e in node.Elements())
		{
			string k = e.Name.LocalName;
			float[] f = k == "matrix" || k == "translate" || k == "rotate" || k == "scale" ? Words(e.Value).Select(F).ToArray() : null;
			switch (k)
			{
				case "matrix":
					m = Mul(m, f);
					break;
				case "translate":
					m = Mul(m, Basis(X, Y, Z, V(f)));
					break;
				case "rotate":
					Quaternion q = Quaternion.AngleAxis(f[3], V(f));
					m = Mul(m, Basis(q * X, q * Y, q * Z, Vector3.zero));
					break;
				case "scale":
					m = Mul(m, Basis(X * f[0], Y * f[1], Z * f[2], Vector3.zero));
					break;
				case "instance_geometry":
					Geometry(e, m, (string)node.Attribute("name") ?? (string)node.Attribute("id") ?? name);
					break;
				case "node":
					Node(e, m);
					break;
			}
		}
	}
	
	void Geometry(XElement inst, float[] m, string partname)
	{
		Part p = new Part { name = partname };
		List<Vector3>[] lists = { new List<Vector3>(), new List<Vector3>(), new List<Vector3>() };
		string[] semantics = { "VERTEX", "TEXCOORD", "NORMAL" };
		foreach (XElement prim in ids[Url(inst, "url")].Element(ns + "mesh").Elements().Where(e => e.Name.LocalName == "triangles" || e.Name.LocalName == "polylist"))
		{
			//the offset of positions, uvs and normals in each corner, and where their data starts in the lists
			int[] offset = { -1, -1, -1 }, start = lists.Select(l => l.Count).ToArray();
			int stride = 0;
			foreach (XElement input in prim.Elements(ns + "input"))
			{
				int a = Array.IndexOf(semantics, input.Attribute("semantic").Value), o = int.Parse(input.Attribute("offset").Value);
				stride = Math.Max(stride, o + 1);
				if (a >= 0 && offset[a] < 0)
				{
					offset[a] = o;
					XElement src = ids[Url(input, "source")];
					src = a > 0 ? src : ids[Url(src.Elements(ns + "input").First(i => i.Attribute("semantic").Value == "POSITION"), "source")];
					lists[a].AddRange(Source(src).Select(v => a == 1 ? v : a == 0 ? Tf(m, v, 1) : Normal(m, v)));
				}
			}
			int[] ix = Words(prim.Element(ns + "p").Value).Select(int.Parse).ToArray();
			XElement vcount = prim.Element(ns + "vcount");
			List<int[]> sub = p.Sub(Bound(inst, (string)prim.Attribute("material")));
			int k = 0;
			foreach (int c in vcount == null ? Enumerable.Repeat(3, ix.Length / stride / 3) : Words(vcount.Value).Select(int.Parse))
			{
				Fan(sub, Enumerable.Range(k, c).Select(j => Enumerable.Range(0, 3).Select(a => offset[a] < 0 ? -1 : start[a] + ix[j * stride + offset[a]]).ToArray()).ToArray());
				k += c;
			}
		}
		Make(p, lists);
	}
	
	//the material bound to a symbol, through its effect to a diffuse colour or an image
	Material Bound(XElement inst, string symbol)
	{
		XElement im = inst.Descendants(ns + "instance_material").FirstOrDefault(e => (string)e.Attribute("symbol") == symbol);
		string id = im == null ? string.Empty : Url(im, "target");
		if (!mats.ContainsKey(id))
		{
			mats[id] = Mat(id == string.Empty ? name : (string)ids[id].Attribute("name") ?? id);
			XElement fx = id == string.Empty ? null : ids[Url(ids[id].Element(ns + "instance_effect"), "url")];
			XElement d = fx == null ? null : fx.Descendants(ns + "diffuse").FirstOrDefault();
			if (d != null && d.Element(ns + "color") != null)
			{
				float[] c = Words(d.Element(ns + "color").Value).Select(F).ToArray();
				mats[id].color = new Color(c[0], c[1], c[2], c[3]);
			}
			if (d != null && d.Element(ns + "texture") != null)
			{
				//sampler to surface to image
				string s = d.Element(ns + "texture").Attribute("texture").Value;
				XElement np;
				while ((np = fx.Descendants(ns + "newparam").FirstOrDefault(e => (string)e.Attribute("sid") == s)) != null)
				{
					s = np.Descendants().First(e => e.Name.LocalName == "source" || e.Name.LocalName == "init_from").Value;
				}
				mats[id].SetTexture("_MainTex", Tex(Uri.UnescapeDataString(ids[s].Element(ns + "init_from").Value), false));
			}
		}
		return mats[id];
	}
	
	Vector3[] Source(XElement src)
	{
		float[] f = Words(src.Element(ns + "float_array").Value).Select(F).ToArray();
		int s = int.Parse(src.Descendants(ns + "accessor").First().Attribute("stride").Value);
		return Enumerable.Range(0, f.Length / s).Select(i => new Vector3(f[i * s], f[i * s + 1], s > 2 ? f[i * s + 2] : 0)).ToArray();
	}
	
	static string Url(XElement e, string attribute)
	{
		return e.Attribute(attribute).Value.TrimStart('#');
	}
	
	static Vector3 V(float[] f)
	{
		return new Vector3(f[0], f[1], f[2]);
	}
	
	//a row-major matrix with these columns and translation
	static float[] Basis(Vector3 a, Vector3 b, Vector3 c, Vector3 t)
	{
		return new float[] { a.x, b.x, c.x, t.x, a.y, b.y, c.y, t.y, a.z, b.z, c.z, t.z, 0, 0, 0, 1 };
	}
	
	static float[] Mul(float[] a, float[] b)
	{
		float[] r = new float[16];
		for (int i = 0; i < 64; i++)
		{
			r[i / 4] += a[i / 16 * 4 + i % 4] * b[i % 4 * 4 + i / 4 % 4];
		}
		return r;
	}
	
	//a point (w 1) or a direction (w 0) through a matrix
	static Vector3 Tf(float[] m, Vector3 v, float w)
	{
		return new Vector3(m[0] * v.x + m[1] * v.y + m[2] * v.z + m[3] * w, m[4] * v.x + m[5] * v.y + m[6] * v.z + m[7] * w, m[8] * v.x + m[9] * v.y + m[10] * v.z + m[11] * w);
	}
	
	//a normal through a matrix, by the inverse transpose of its 3x3 part: for columns a, b, c, the columns b×c, c×a and a×b over the determinant
	static Vector3 Normal(float[] m, Vector3 n)
	{
		Vector3 a = new Vector3(m[0], m[4], m[8]), b = new Vector3(m[1], m[5], m[9]), c = new Vector3(m[2], m[6], m[10]), bc = Vector3.Cross(b, c);
		return ((bc * n.x + Vector3.Cross(c, a) * n.y + Vector3.Cross(a, b) * n.z) / (a.x * bc.x + a.y * bc.y + a.z * bc.z)).normalized;
	}
}
