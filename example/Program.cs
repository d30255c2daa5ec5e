using System;
using System.IO;
using UnityEngine;

//plays the host: what Unity does when the app starts
public static class Program
{
	public static GameObject FigurePrefab;
	
	//the data folder and the scene's objects: a camera, the Toolset and the figure prefab asset
	public static void Setup(string dataFolder)
	{
		Host.Clear();
		Host.DataPath = dataFolder;
		//the user's documents folder, which a desktop has and FileIO browses from
		Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		new GameObject("Toolset").AddComponent<Toolset>();
		if(FigurePrefab == null)
		{
			FigurePrefab = BuildFigure();
		}
	}
	
	//built as the app's prefab is: handles and body parts under a root with Figure
	static GameObject BuildFigure()
	{
		GameObject root = Host.Asset("Figure_Prefab");
		Figure figure = root.AddComponent<Figure>();
		figure.Textures = new Texture2D[] { Blank("Skin"), Blank("Suit") };
		figure.BumpTextures = new Texture2D[] { Blank("Skin_Bump"), Blank("Suit_Bump") };
		Material mat = new Material(Shader.Find("Bumped Diffuse")) { name = "Figure" };
		string[] handles = { "FigureControllerCentre", "ControllerHead", "ControllerLeftHand", "ControllerRightHand", "ControllerLeftFoot", "ControllerRightFoot" };
		Vector3[] spots = { new Vector3(0, 1.15f, 0), new Vector3(0, 1.8f, 0), new Vector3(-0.6f, 1.2f, 0), new Vector3(0.6f, 1.2f, 0), new Vector3(-0.2f, 0, 0), new Vector3(0.2f, 0, 0) };
		GameObject[] controls = new GameObject[handles.Length];
		for(int i = 0; i < handles.Length; i++)
		{
			controls[i] = Part(root.transform, handles[i], mat, spots[i]);
			controls[i].tag = "FController";
		}
		controls[0].AddComponent<FigureControllerPoints>().OtherControls = controls;
		GameObject label = Child(controls[1].transform, "FigureName", new Vector3(0, 0.3f, 0));
		label.AddComponent<LookAtCamera>();
		Child(label.transform, "Text", Vector3.zero).AddComponent<TextMesh>();
		Part(root.transform, "Body", mat, new Vector3(0, 1.1f, 0));
		Part(root.transform, "Legs", mat, new Vector3(0, 0.5f, 0));
		return root;
	}
	
	static GameObject Child(Transform parent, string name, Vector3 at)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = at;
		return go;
	}
	
	static GameObject Part(Transform parent, string name, Material mat, Vector3 at)
	{
		GameObject go = Child(parent, name, at);
		go.AddComponent<Rigidbody>();
		go.AddComponent<MeshRenderer>().sharedMaterials = new Material[] { mat };
		return go;
	}
	
	//blank placeholder art
	static Texture2D Blank(string name)
	{
		return new Texture2D(1, 1) { name = name };
	}
	
	public static int Main(string[] args)
	{
		Setup(args.Length > 0 ? args[0] : Directory.CreateTempSubdirectory("scene").FullName);
		FileIO.PreInit();
		FileIO.ProjectsMenu();
		Host.Frame();
		Host.Frame();
		foreach(Host.Control c in Host.Controls)
		{
			Console.WriteLine(c);
		}
		return 0;
	}
}
