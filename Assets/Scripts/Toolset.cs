using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene's tool state shared by the placed objects, and the placing and selecting calls.
/// </summary>
public class Toolset : MonoBehaviour
{
	public static Vector3 DrawP1;
	public static List<GameObject> Selections = new List<GameObject>();
	public static List<GameObject> ForceSelectObjects = new List<GameObject>();
	public static bool ForceSelect = false;
	public static bool SelectionRefresh = false;
	public static bool GroupSelection = false;
	public static bool OverPanel = false;
	public static bool expandsidebar = true;
	public static Rect ToolTipRect = new Rect(0, 0, 240, 20);
	public static Rect TransformRect = new Rect(0, 40, 240, 120);
	public static Rect SettingsRect;
	public static Color BGColor = Color.black;
	public static Color AmbientColor = new Color(0.2f, 0.2f, 0.2f);
	
	void Update()
	{
		if(ForceSelect)
		{
			ForceSelect = false;
			Select(ForceSelectObjects.ToArray());
		}
	}
	
	//a user's pick: the project's objects are told, so the one owning the whole pick opens its panel
	public static void Select(GameObject[] picks)
	{
		Selections.Clear();
		Selections.AddRange(picks);
		SelectionRefresh = true;
		foreach(GameObject go in ProjectObjects())
		{
			go.SendMessage("ShowEdit", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//copies a prefab to the point under the open project, previewed or placed
	public static GameObject Place(GameObject prefab, Vector3 point, bool preview)
	{
		DrawP1 = point;
		GameObject go = (GameObject)Instantiate(prefab);
		if(FileIO.ProjectGO != null)
		{
			go.transform.parent = FileIO.ProjectGO.transform;
		}
		go.SendMessage(preview ? "Previs" : "InitData", SendMessageOptions.DontRequireReceiver);
		return go;
	}
	
	static List<GameObject> ProjectObjects()
	{
		List<GameObject> objs = new List<GameObject>();
		if(FileIO.ProjectGO != null)
		{
			foreach(Transform t in FileIO.ProjectGO.transform)
			{
				objs.Add(t.gameObject);
			}
		}
		else
		{
			foreach(Object o in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
			{
				GameObject go = (GameObject)o;
				if(go.activeInHierarchy && go.transform.parent == null)
				{
					objs.Add(go);
				}
			}
		}
		return objs;
	}
}
