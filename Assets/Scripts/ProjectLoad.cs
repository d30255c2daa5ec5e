/*
 * Rebuilds a saved project from its XML file when this component starts. It publishes the
 * project's folder and name through FileIO, then fills AssetManager with meshes, PNG textures and
 * materials, and finally recreates the saved objects beneath this GameObject. Materials look up
 * textures by name, and Rebuild looks up meshes and materials, so this order must hold. Any
 * exception skips the remaining steps and reports failure through FileIO.Loaded(false).
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UnityEngine;

/// <summary>
/// Opens the project of PrjPath on its first frame, on the ProjectGO that LoadHandle made: its
/// info, its meshes, textures and materials into AssetManager, then its objects under ProjectGO.
/// A prefab copy gets its scripts' saved fields before it starts.
/// </summary>
public class ProjectLoad : MonoBehaviour
{
	public string PrjPath;
	
	void Start()
	{
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(PrjPath);
			FileIO.isProject = true;
			FileIO.CurProjectFolder = Path.GetDirectoryName(PrjPath);
			// A missing Project_Name element makes SelectSingleNode return null, and the resulting
			// exception lands in the catch below.
			FileIO.CurProjectName = doc.SelectSingleNode("//Project_Name").InnerText;
			gameObject.name = "Project:" + FileIO.CurProjectName;
			FileIO.ProjectRegister();
			Toolset.BGColor = CultureColor(doc, "BGColor");
			Toolset.AmbientColor = CultureColor(doc, "ACColor");
			foreach (string f in Files(FileIO.projectmeshfolder, FileIO.projectmeshext))
			{
				AssetManager.UserMesh.Add(ProjectModelSave.ReadMesh(f));
			}
			foreach (string f in Files(FileIO.projecttexturefolder, ".png"))
			{
				AssetManager.UserTexture.Add(Image_Load.Read(f));
			}
			foreach (XmlElement m in doc.SelectNodes("//Material_Data/Material"))
			{
				Material mat = new Material(Shader.Find(m.GetAttribute("shader")));
				mat.name = m.GetAttribute("name");
				mat.color = (Color)Dec(m.GetAttribute("color"), typeof(Color));
				foreach (XmlElement t in m.SelectNodes("Texture"))
				{
					mat.SetTexture(t.GetAttribute("prop"), AssetManager.UserTexture.Find(x => x.name == t.InnerText));
				}
				AssetManager.UserMaterial.Add(mat);
			}
			// Scene_Heirarchy runs parallel to GameObject_Data. The n-th GO there gives the parent
			// of the n-th object as an index into made, and a negative index means this root. With
			// parents -1, 0, 0, 1, the first object sits under the root, the next two sit under
			// the first, and the fourth sits under the second. A parent must come before its
			// child, or made[p] throws.
			XmlNodeList hier = doc.SelectNodes("//Scene_Heirarchy/GO");
			List<Transform> made = new List<Transform>();
			foreach (XmlElement d in doc.SelectNodes("//GameObject_Data/GO"))
			{
				int p = int.Parse(((XmlElement)hier[made.Count]).GetAttribute("parent"));
				made.Add(Rebuild(d, p < 0 ? transform : made[p]));
			}
			//library objects load from their bundles again
			foreach (XmlElement l in doc.SelectNodes("//LibAsset_Data/Lib"))
			{
				AssetBundleLoad ab = Rebuild(l, transform).gameObject.AddComponent<AssetBundleLoad>();
				ab.BundlePath = l.GetAttribute("path");
				ab.InstantiateGO = true;
			}
			FileIO.LastLoaded = new GameObject[] { gameObject };
			FileIO.Loaded(true);
		}
		catch (System.Exception e)
		{
			Debug.Log("Project could not be loaded: " + e.Message);
			FileIO.Loaded(false);
		}
	}
	
	Transform Rebuild(XmlElement d, Transform parent)
	{
		string n = d.GetAttribute("name");
		// Names containing FileIO.GOPrefabName are copied from the prefab with exactly that name,
		// and the name is reset because Instantiate appends (Clone). If no prefab matches, Find
		// gives null and Instantiate throws.
		GameObject go = n.Contains(FileIO.GOPrefabName) ? (GameObject)Instantiate(AssetManager.ProjectPrefabs.Find(x => x.name == n)) : new GameObject();
		go.name = n;
		go.transform.parent = parent;
		go.transform.localPosition = (Vector3)Dec(d.GetAttribute("pos"), typeof(Vector3));
		go.transform.localRotation = (Quaternion)Dec(d.GetAttribute("rot"), typeof(Quaternion));
		go.transform.localScale = (Vector3)Dec(d.GetAttribute("scale"), typeof(Vector3));
		foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
		{
			// Only Field elements under a Script whose type equals the component's short class
			// name apply. GetField finds public fields only, and an unknown name leaves fi null,
			// so the next line throws.
			foreach (XmlElement f in d.SelectNodes("Script[@type='" + c.GetType().Name + "']/Field"))
			{
				FieldInfo fi = c.GetType().GetField(f.GetAttribute("name"));
				System.Type t = fi.FieldType.IsArray ? fi.FieldType.GetElementType() : fi.FieldType;
				// Each V child is one value. An int[] field with V 3 and V 5 becomes {3, 5}, while
				// a plain field takes the first value and throws if there is none.
				object[] v = f.SelectNodes("V").Cast<XmlNode>().Select(x => Dec(x.InnerText, t)).ToArray();
				// Copying into an array of the element type unboxes the values, which SetValue
				// needs for a typed array field instead of object[].
				System.Array a = System.Array.CreateInstance(t, v.Length);
				System.Array.Copy(v, a, v.Length);
				fi.SetValue(c, fi.FieldType.IsArray ? a : v[0]);
			}
		}
		if (d.HasAttribute("mesh"))
		{
			go.AddComponent<MeshFilter>().sharedMesh = AssetManager.UserMesh.Find(x => x.name == d.GetAttribute("mesh"));
		}
		if (d.HasAttribute("collider"))
		{
			go.AddComponent<MeshCollider>().sharedMesh = AssetManager.UserMesh.Find(x => x.name == d.GetAttribute("collider"));
		}
		XmlNodeList mats = d.SelectNodes("Material");
		if (mats.Count > 0)
		{
			go.AddComponent<MeshRenderer>().sharedMaterials = mats.Cast<XmlNode>().Select(m => AssetManager.UserMaterial.Find(x => x.name == m.InnerText)).ToArray();
		}
		return go.transform;
	}
	
	//a plain value written by ProjectSave.Enc
	static object Dec(string s, System.Type t)
	{
		if (t != typeof(Color) && t != typeof(Vector3) && t != typeof(Quaternion))
		{
			// Other types go through Convert.ChangeType in the invariant culture, so "2.5" reads
			// as 2.5 on any locale; a type with no such conversion throws.
			return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}
		// The parts are colon separated, so "0:1:0" gives Vector3(0, 1, 0), and a Quaternion is
		// read in x, y, z, w order.
		float[] f = s.Split(':').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
		if (t == typeof(Vector3))
		{
			return new Vector3(f[0], f[1], f[2]);
		}
		return t == typeof(Color) ? (object)new Color(f[0], f[1], f[2], f[3]) : new Quaternion(f[0], f[1], f[2], f[3]);
	}
	
	//written by ProjectCreate and ProjectSave in the current culture
	static Color CultureColor(XmlDocument doc, string tag)
	{
		// Parsing uses the current culture, so with a comma separator "0,5" reads as 0.5. A
		// missing tag throws and ends the whole load.
		float[] f = doc.SelectSingleNode("//" + tag).InnerText.Split(':').Select(x => float.Parse(x)).ToArray();
		return new Color(f[0], f[1], f[2], f[3]);
	}
	
	static string[] Files(string folder, string ext)
	{
		string dir = ProjectSave.PrjFile(folder, string.Empty);
		return Directory.Exists(dir) ? Directory.GetFiles(dir, "*" + ext) : new string[0];
	}
}
