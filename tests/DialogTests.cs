/*
 * Drives the app's file dialogs as a user would. Each step is an answer handed to Host, by control
 * text or control kind, followed by Frames before the next step. Results are read back from disk,
 * from CurrentProjects.log under Data and from FileIO's state. Browse first presses Up from the
 * folder the dialog shows (FileIO.dI), then walks down the wanted path one folder button at a
 * time. DialogOpen looks for a window titled FileIO.FBTitle, which tells whether the dialog closed
 * once its job was done.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
//each dialog driven through its own controls, as a user does
public class DialogTests : Scene
{
	//up to the top, then into each folder of the path
	static void Browse(string folder)
	{
		char[] sep = { Path.DirectorySeparatorChar };
		// The number of Up presses is read once, before the first press, with one press per path
		// part: /home/u/Root takes three, and on Windows the drive C: counts as a part. Removing
		// empty entries keeps a leading separator from adding a press.
		for (int i = FileIO.dI.FullName.Split(sep, StringSplitOptions.RemoveEmptyEntries).Length; i > 0; i--)
		{
			Press("Up");
		}
		foreach (string d in folder.Split(sep, StringSplitOptions.RemoveEmptyEntries))
		{
			Press(d);
		}
	}
	
	static void Press(string key)
	{
		Host.Answer(key);
		Frames();
	}
	
	static void Type(string name, string button)
	{
		Host.Answer("textfield", name);
		Press(button);
	}
	
	static bool DialogOpen()
	{
		return Host.Controls.Any(c => c.Kind == "Window" && c.Text == FileIO.FBTitle);
	}
	
	//a new project, opened
	void Open(string name)
	{
		FileIO.ProjectSilentCreate(name, Root, false);
		Frames();
	}
	
	//a library of one model beside the data folder, read as the app starts
	void Library(string dir, string name)
	{
		string lib = Path.Combine(Root, FileIO.libraryfolder);
		Directory.CreateDirectory(Path.Combine(lib, dir));
		File.WriteAllText(Path.Combine(lib, FileIO.libversiontextfile), "Version: 1.0");
		File.WriteAllBytes(Path.Combine(lib, dir, name + ".png"), new Texture2D(2, 2).EncodeToPNG());
		// The bundle file's text is just the model name. The thumbnail is a 2x2 PNG, which is why
		// the test later expects a thumbnail width of 2.
		File.WriteAllText(Path.Combine(lib, dir, name + FileIO.AssetBundleExt), name);
		Rerun(typeof(FileIO));
		FileIO.PreInit();
	}
	
	[Fact]
	public void CreateProjectByNameNotWithoutOne()
	{
		FileIO.ProjectsMenu();
		Frames();
		Browse(Root);
		// Create is pressed with the text field still empty. Root keeps the single folder it had
		// and the dialog stays open, so no nameless project is made.
		Press("Create");
		Assert.Single(Directory.GetDirectories(Root));
		Assert.True(DialogOpen());
		Type("My Room", "Create");
		Frames();
		// The folder name is the typed name in lower case, with spaces turned into underscores and
		// _(SPACE) appended: My Room gives my_room_(SPACE). The log line starts with the display
		// name followed by ::.
		Assert.True(File.Exists(Path.Combine(Root, "my_room_(SPACE)", FileIO.projectdatafile)));
		Assert.Equal("My Room", FileIO.CurProjectName);
		Assert.Contains("My Room::", File.ReadAllText(Path.Combine(Data, "CurrentProjects.log")));
		Assert.False(DialogOpen());
	}
	
	[Fact]
	public void ObjAndPngArePickedInAFolder()
	{
		Open("Imports");
		string dir = Directory.CreateDirectory(Path.Combine(Root, "In")).FullName;
		File.WriteAllText(Path.Combine(dir, "box.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
		File.WriteAllBytes(Path.Combine(dir, "red.png"), new Texture2D(2, 2).EncodeToPNG());
		File.WriteAllText(Path.Combine(dir, "hall.dae"), string.Empty);
		GameObject[] got = null;
		FileIO.Load3d(false, true, g => got = g);
		Frames();
		Browse(dir);
		Assert.Contains(Host.Controls, c => c.Text == "hall.dae");
		Assert.DoesNotContain(Host.Controls, c => c.Text == "red.png");
		Press("box.obj");
		Frames();
		Assert.Equal("box", got[0].transform.parent.name);
		// The model hangs under an object named after its file, box, which sits under the
		// project's root object. Its mesh is written to Meshes as a .mesh file.
		Assert.Same(FileIO.ProjectGO.transform, got[0].transform.parent.parent);
		Assert.True(File.Exists(Path.Combine(FileIO.CurProjectFolder, "Meshes", got[0].GetComponent<MeshFilter>().sharedMesh.name + ".mesh")));
		//the dialog opens where the last one was left
		FileIO.LoadTexture(g => got = g);
		Frames();
		// No Browse here, because the texture dialog reopens in the In folder. It lists red.png
		// but leaves out box.obj.
		Assert.DoesNotContain(Host.Controls, c => c.Text == "box.obj");
		Press("red.png");
		Frames();
		Assert.Equal(2, got[0].GetComponent<Image_Load>().Image.width);
		Assert.True(File.Exists(Path.Combine(FileIO.CurProjectFolder, "Textures", "(User) red.png")));
	}
	
	[Fact]
	public void ListedProjectOpens()
	{
		Open("Kitchen");
		Open("Garden");
		FileIO.ProjectsMenu();
		Frames();
		Press("Kitchen");
		Frames();
		Assert.Equal("Project:Kitchen", FileIO.ProjectGO.name);
		Assert.Equal(Path.Combine(Root, "kitchen_(SPACE)"), FileIO.CurProjectFolder);
		Assert.False(DialogOpen());
	}
	
	[Fact]
	public void ImageSavedUnderTypedName()
	{
		AssetManager.CurrentImageToSave = new Texture2D(3, 2);
		FileIO.SaveTexture();
		Frames();
		Browse(Root);
		Type("shot", "Save");
		Frames();
		// Typing shot without an extension still produces shot.png, which reads back with the
		// texture's width of 3.
		Assert.Equal(3, Image_Load.Read(Path.Combine(Root, "shot.png")).width);
		Assert.False(DialogOpen());
	}
	
	void SaveAs(string name)
	{
		FileIO.ProjectSaveAs();
		Frames();
		Browse(Root);
		Type(name, "Save");
		Frames();
	}
	
	[Fact]
	public void ProjectSavedAsAnother()
	{
		Open("Kitchen");
		new GameObject("Lamp").transform.parent = FileIO.ProjectGO.transform;
		GameObject box = new GameObject("Box");
		box.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Tri" };
		FileIO.SaveMeshesToProject(new[] { box }, false);
		FileIO.SaveTextureToProject(new Texture2D(2, 2) { name = "Dots" }, false, false);
		FileIO.ProjectSave();
		Frames();
		string kitchen = Path.Combine(Root, "kitchen_(SPACE)");
		string[] before = Directory.GetFiles(kitchen, "*", SearchOption.AllDirectories).Select(File.ReadAllText).ToArray();
		//a name already in the folder gets a free folder of its own
		SaveAs("Kitchen");
		// Kitchen's folder is taken, so the copy gets the next free numbered folder and becomes
		// the current project. It carries the meshes, the (User) textures and Lamp in its data
		// file, while the checked file contents of the first project stay as they were.
		string dir = Path.Combine(Root, "kitchen_1_(SPACE)");
		Assert.Equal(dir, FileIO.CurProjectFolder);
		Assert.Equal(before, Directory.GetFiles(kitchen, "*", SearchOption.AllDirectories).Select(File.ReadAllText));
		Assert.True(File.Exists(Path.Combine(dir, "Meshes", "Tri.mesh")));
		Assert.True(File.Exists(Path.Combine(dir, "Textures", "(User) Dots.png")));
		Assert.Contains("\"Lamp\"", File.ReadAllText(Path.Combine(dir, FileIO.projectdatafile)));
		SaveAs("Den/West");
		// A slash makes no subfolder. Den/West becomes the single folder den west_(SPACE), where
		// the slash turned into a space that stays a space, unlike a typed one.
		Assert.True(Directory.Exists(Path.Combine(Root, "den west_(SPACE)")));
		Assert.False(Directory.Exists(Path.Combine(Root, "den")));
		SaveAs("Studio Spare");
		Assert.Equal("Project:Studio Spare", FileIO.ProjectGO.name);
		//registered: still listed after another project is opened, and found by name
		Open("Garden");
		dir = Path.Combine(Root, "studio_spare_(SPACE)");
		Assert.Contains("Studio Spare::" + dir, File.ReadAllLines(Path.Combine(Data, "CurrentProjects.log")));
		FileIO.ProjectSilentLoad("Studio Spare", Root);
		Frames(2);
		Assert.Equal(dir, FileIO.CurProjectFolder);
		Assert.Contains(FileIO.ProjectGO.transform.Cast<Transform>(), t => t.name == "Lamp");
	}
	
	[Fact]
	public void LibraryModelIsPickedSavedAndBack()
	{
		Library("Chairs", "Chair");
		Open("Lib");
		Assert.Equal(2, FileIO.LibElements[0].Thumbnail.width);
		GameObject[] got = null;
		FileIO.LoadFromLibrary(g => got = g);
		Frames();
		Press("Chairs");
		Press("Chair");
		Frames();
		Assert.False(DialogOpen());
		// Chairs is pressed as the category and Chair as the item. The placed object takes the
		// item name plus ABPrefabName, sits two levels below the project root, has three vertices
		// and uses a material listed in UserMaterial.
		Assert.Equal("Chair" + FileIO.ABPrefabName, got[0].name);
		Assert.Same(FileIO.ProjectGO.transform, got[0].transform.parent.parent);
		Assert.Equal(3, got[0].GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Assert.Contains(got[0].renderer.sharedMaterial, AssetManager.UserMaterial);
		//a reflection cubemap's wrap mode is backed up and restored too, and it is no 2D texture to share
		Cubemap sky = new Cubemap(2, TextureFormat.RGBA32, false) { wrapMode = TextureWrapMode.Clamp };
		Material shiny = new Material(Shader.Find("Diffuse")) { name = "Shiny" };
		shiny.SetTexture("_Cube", sky);
		FileIO.BackUpInternalMats(new[] { shiny });
		sky.wrapMode = TextureWrapMode.Repeat;
		FileIO.RestoreInternalMats(new[] { shiny });
		Assert.Equal(TextureWrapMode.Clamp, sky.wrapMode);
		// Sorting assets into the manager must add no null to UserTexture for the cubemap, and
		// must leave _Cube pointing at the same cubemap.
		FileIO.AllUniqueAssetsToManager(new[] { shiny }, null, false);
		Assert.DoesNotContain(null, AssetManager.UserTexture);
		Assert.Same(sky, shiny.GetTexture("_Cube"));
		got[0].transform.position = new Vector3(1, 2, 3);
		FileIO.ProjectSave();
		Frames();
		// After Host.Clear the project is reloaded from disk. The library object comes back at (1,
		// 2, 3) with a material named Chair, as the root's only child.
		Host.Clear();
		FileIO.ProjectSilentLoad("Lib", Root);
		Frames(2);
		Transform back = FileIO.ProjectGO.GetComponentsInChildren<Transform>().Single(t => t.name.Contains(FileIO.ABPrefabName));
		Assert.Equal(new Vector3(1, 2, 3), back.position);
		Assert.Equal("Chair", back.renderer.sharedMaterial.name);
		Assert.Single(FileIO.ProjectGO.transform.Cast<Transform>());
	}
}
