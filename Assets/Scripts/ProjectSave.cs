using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;

/// <summary>
/// Saves the open project on its first frame, then removes its object: the objects' new meshes,
/// materials and textures uniquely named and written into the project's folders, all assets shared
/// through AssetManager, textures that have no file yet written, then ProjectData.xml. Prefab
/// copies keep only their root and its scripts' plain public fields.
/// </summary>
public class ProjectSave : MonoBehaviour
{
	public string PrjPath;
	static string[] TexProps = { "_MainTex", "_BumpMap", "_Cube", "_Illum" };
	static System.Type[] plain = { typeof(int), typeof(float), typeof(bool), typeof(string), typeof(Color), typeof(Vector3), typeof(Quaternion) };
	List<GameObject> objs = new List<GameObject>();
	List<int> parents = new List<int>();
	List<Transform> libs = new List<Transform>();
	
	void Awake()
	{
		FileIO.projectsaving = true;
	}
	
	void Start()
	{
		try
		{
			Walk(FileIO.ProjectGO.transform, -1);
			GameObject[] gos = objs.Where(o => !o.name.Contains(FileIO.GOPrefabName)).ToArray();
			//the meshes, materials and textures new to the project get unique names and files first, as an import into the project gives them, then are shared by name
			Material[] mats = gos.Where(o => o.renderer != null).SelectMany(o => o.renderer.sharedMaterials).Where(m => !AssetManager.UserMaterial.Contains(m)).Distinct().ToArray();
			FileIO.SaveTexturesToProject(mats.SelectMany(m => TexProps.Select(p => m.GetTexture(p) as Texture2D)).Where(t => t != null && !AssetManager.UserTexture.Contains(t)).Distinct().ToArray(), false, true);
			FileIO.SaveMeshesToProject(gos.Where(o => o.GetComponent<MeshFilter>() != null && !AssetManager.UserMesh.Contains(o.GetComponent<MeshFilter>().sharedMesh)).ToArray(), false);
			FileIO.SaveMaterialsToProject(gos.Where(o => o.renderer != null && o.renderer.sharedMaterials.Any(mats.Contains)).ToArray(), false);
			FileIO.AllUniqueAssetsToManager(gos, false);
			//only textures that have no file yet, so saving again writes no second copy
			FileIO.SaveTexturesToProject(AssetManager.UserTexture.Where(t => !File.Exists(PrjFile(FileIO.projecttexturefolder, t.name + ".png"))).ToArray(), false, false);
			List<string> textures = WriteXml();
			if (FileIO.DeleteUnusedResourcesOnSave)
			{
				DeleteUnused(FileIO.projectmeshfolder, FileIO.projectmeshext, Meshes(gos).Select(m => m.name).ToList(), FileIO.DeleteMeshFromProject);
				DeleteUnused(FileIO.projecttexturefolder, ".png", textures, FileIO.DeleteTextureFromProject);
			}
			FileIO.Saved(true);
		}
		catch (System.Exception e)
		{
			Debug.Log("Project could not be saved: " + e.Message);
			FileIO.Saved(false);
		}
		Destroy(gameObject);
	}
	
	//every object under t, parents first; a prefab copy's children come from its prefab, a library object's from its bundle
	void Walk(Transform t, int parent)
	{
		foreach (Transform c in t)
		{
			if (c.GetComponent<AssetBundleLoad>() != null)
			{
				libs.AddRange(c.Cast<Transform>());
			}
			else if (!c.name.Contains(FileIO.ABPrefabName))
			{
				objs.Add(c.gameObject);
				parents.Add(parent);
				if (c.name.Contains(FileIO.GOPrefabName))
				{
					c.SendMessage("RecordPrefabPositions", SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					Walk(c, objs.Count - 1);
				}
			}
		}
	}
	
	//writes the xml and returns the names of the textures its materials use
	List<string> WriteXml()
	{
		XmlDocument old = new XmlDocument();
		old.Load(PrjPath);
		XmlDocument doc = new XmlDocument();
		doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
		XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement(FileIO.projectXMLmainbodytag));
		//as ProjectCreate writes it, in the current culture
		XmlElement info = Add(root, "Project_Info", null);
		Add(info, "Project_Name", FileIO.CurProjectName);
		Add(info, "Project_Created", old.SelectSingleNode("//Project_Created").InnerText);
		if (FileIO.Versioning)
		{
			Add(info, "AppVersion", FileIO.AppVersion.ToString());
		}
		if (FileIO.useLibAssetBundles && FileIO.currentlibraryversion != 0.0f)
		{
			Add(info, "AssetLibVersion", FileIO.currentlibraryversion.ToString());
		}
		Add(info, "BGColor", string.Join(":", Toolset.BGColor.r, Toolset.BGColor.g, Toolset.BGColor.b, Toolset.BGColor.a));
		Add(info, "ACColor", string.Join(":", Toolset.AmbientColor.r, Toolset.AmbientColor.g, Toolset.AmbientColor.b, Toolset.AmbientColor.a));
		XmlElement hier = Add(root, "Scene_Heirarchy", null), data = Add(root, "GameObject_Data", null), matdata = Add(root, "Material_Data", null);
		XmlElement libdata = Add(root, "LibAsset_Data", null);
		libdata.IsEmpty = false;
		//a library copy: its bundle and its pose, which its new loader object takes
		foreach (Transform l in libs)
		{
			Add(libdata, "Lib", null, "name", l.parent.name, "path", l.parent.GetComponent<AssetBundleLoad>().BundlePath, "pos", Enc(l.position), "rot", Enc(l.rotation), "scale", Enc(l.lossyScale));
		}
		List<Material> mats = new List<Material>();
		for (int i = 0; i < objs.Count; i++)
		{
			GameObject go = objs[i];
			Add(hier, "GO", null, "id", i.ToString(), "parent", parents[i].ToString());
			XmlElement d = Add(data, "GO", null, "id", i.ToString(), "name", go.name, "pos", Enc(go.transform.localPosition), "rot", Enc(go.transform.localRotation), "scale", Enc(go.transform.localScale));
			if (go.name.Contains(FileIO.GOPrefabName))
			{
				foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
				{
					XmlElement s = Add(d, "Script", null, "type", c.GetType().Name);
					foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
					{
						object v = f.GetValue(c);
						if (v != null && plain.Contains(f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType))
						{
							XmlElement fe = Add(s, "Field", null, "name", f.Name);
							foreach (object x in v as System.Array ?? new[] { v })
							{
								Add(fe, "V", Enc(x));
							}
						}
					}
				}
				continue;
			}
			if (go.GetComponent<MeshFilter>() != null)
			{
				d.SetAttribute("mesh", go.GetComponent<MeshFilter>().sharedMesh.name);
			}
			if (go.GetComponent<MeshCollider>() != null)
			{
				d.SetAttribute("collider", go.GetComponent<MeshCollider>().sharedMesh.name);
			}
			if (go.renderer != null)
			{
				foreach (Material m in go.renderer.sharedMaterials)
				{
					Add(d, "Material", m.name);
					if (!mats.Contains(m))
					{
						mats.Add(m);
					}
				}
			}
		}
		List<string> textures = new List<string>();
		foreach (Material m in mats)
		{
			XmlElement me = Add(matdata, "Material", null, "name", m.name, "shader", m.shader.name, "color", Enc(m.color));
			foreach (string p in TexProps.Where(p => m.GetTexture(p) != null))
			{
				Add(me, "Texture", m.GetTexture(p).name, "prop", p);
				textures.Add(m.GetTexture(p).name);
			}
		}
		doc.Save(PrjPath);
		return textures;
	}
	
	static XmlElement Add(XmlNode parent, string name, string text, params string[] attributes)
	{
		XmlElement e = parent.OwnerDocument.CreateElement(name);
		for (int i = 0; i < attributes.Length; i += 2)
		{
			e.SetAttribute(attributes[i], attributes[i + 1]);
		}
		if (!string.IsNullOrEmpty(text))
		{
			e.InnerText = text;
		}
		return (XmlElement)parent.AppendChild(e);
	}
	
	//a plain value as text, culture-free; ProjectLoad.Dec reads it back
	static string Enc(object v)
	{
		float[] f = v is Color c ? new[] { c.r, c.g, c.b, c.a } : v is Vector3 p ? new[] { p.x, p.y, p.z } : v is Quaternion q ? new[] { q.x, q.y, q.z, q.w } : null;
		return f == null ? System.Convert.ToString(v, CultureInfo.InvariantCulture) : string.Join(":", f.Select(x => x.ToString(CultureInfo.InvariantCulture)));
	}
	
	static List<Mesh> Meshes(GameObject[] gos)
	{
		List<Mesh> ms = new List<Mesh>();
		foreach (GameObject o in gos)
		{
			if (o.GetComponent<MeshFilter>() != null)
			{
				ms.Add(o.GetComponent<MeshFilter>().sharedMesh);
			}
			if (o.GetComponent<MeshCollider>() != null)
			{
				ms.Add(o.GetComponent<MeshCollider>().sharedMesh);
			}
		}
		return ms;
	}
	
	public static string PrjFile(string folder, string file)
	{
		return Path.Combine(FileIO.CurProjectFolder, folder, file);
	}
	
	static void DeleteUnused(string folder, string ext, List<string> used, System.Action<string> delete)
	{
		foreach (string f in Directory.GetFiles(PrjFile(folder, string.Empty), "*" + ext))
		{
			if (!used.Contains(Path.GetFileNameWithoutExtension(f)))
			{
				delete(Path.GetFileNameWithoutExtension(f));
			}
		}
	}
}
