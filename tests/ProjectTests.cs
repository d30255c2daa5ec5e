/*
 * Covers project creation, loading by name, save and reload, texture import and export, and
 * clean-up, all through FileIO calls followed by frames rather than dialogs. Projects are found by
 * name through CurrentProjects.log under Data, which has one line per project made of the name,
 * ::, and the folder. Png writes a 2x1 PNG with pixel (0, 0) in the given colour and returns the
 * file's path. Find returns the first descendant with the given name.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProjectTests : Scene
{
	static string Png(string file, Color c)
	{
		Texture2D t = new Texture2D(2, 1);
		t.SetPixel(0, 0, c);
		File.WriteAllBytes(file, t.EncodeToPNG());
		return file;
	}
	
	static Transform Find(Component under, string name)
	{
		return under.gameObject.GetComponentsInChildren<Transform>().First(t => t.name == name);
	}
	
	[Fact]
	public void CreatesAndOpensProjectsByName()
	{
		string dir = Directory.CreateDirectory(Path.Combine(Root, "a", "b")).FullName;
		FileIO.ProjectSilentCreate("Room", dir, false);
		Frames();
		Assert.True(FileIO.isProject);
		Assert.Equal("Room", FileIO.CurProjectName);
		Assert.True(File.Exists(Path.Combine(dir, "room_(SPACE)", "ProjectData.xml")));
		Assert.Contains("Room::" + Path.Combine(dir, "room_(SPACE)"), File.ReadAllLines(Path.Combine(Data, "CurrentProjects.log")));
		// Creating Room again in the same folder gives room_1_(SPACE). Loading by name still opens
		// the first one, room_(SPACE).
		FileIO.ProjectSilentCreate("Room", dir, false);
		Frames();
		Assert.Equal(Path.Combine(dir, "room_1_(SPACE)"), FileIO.CurProjectFolder);
		FileIO.ProjectSilentLoad("Room", dir);
		Frames();
		Assert.Equal(Path.Combine(dir, "room_(SPACE)"), FileIO.CurProjectFolder);
		//moved up one level
		Directory.Move(Path.Combine(dir, "room_(SPACE)"), Path.Combine(Root, "a", "room_(SPACE)"));
		// The log still points into a/b, yet the load finds the folder in its new place in a.
		FileIO.ProjectSilentLoad("Room", dir);
		Frames();
		Assert.Equal(Path.Combine(Root, "a", "room_(SPACE)"), FileIO.CurProjectFolder);
		// An unknown name, Hall, is created in the given folder instead of failing.
		FileIO.ProjectSilentLoad("Hall", dir);
		Frames();
		Assert.Equal(Path.Combine(dir, "hall_(SPACE)"), FileIO.CurProjectFolder);
		Assert.Equal("Project:Hall", FileIO.ProjectGO.name);
		//a project folder that the log has lost is opened, not written over
		new GameObject("Box").transform.parent = FileIO.ProjectGO.transform;
		FileIO.ProjectSave();
		Frames();
		File.WriteAllText(Path.Combine(Data, "CurrentProjects.log"), string.Empty);
		FileIO.currentprojects = null;
		// With the log emptied and currentprojects cleared before Setup, Hall is no longer listed.
		// Loading it must open the existing folder, so Box is still there.
		Program.Setup(Data);
		FileIO.ProjectSilentLoad("Hall", dir);
		Frames(2);
		Assert.Equal("Box", Find(FileIO.ProjectGO.transform, "Box").name);
	}
	
	[Fact]
	public void ProjectComesBackAsSaved()
	{
		FileIO.ProjectSilentCreate("Room", Root, false);
		Frames();
		Figure f = Toolset.Place(Program.FigurePrefab, new Vector3(2, 0, 3), false).GetComponent<Figure>();
		Frames();
		f.CurrentTexture = 1;
		f.CharColor = new Color(1, 0, 0, 1);
		f.Gravity = false;
		f.CharacterName = "Ann";
		Find(f, "ControllerLeftHand").position += new Vector3(0.5f, 0.25f, 0);
		Vector3 hand = Find(f, "ControllerLeftHand").position;
		GameObject group = new GameObject("Group");
		group.transform.parent = FileIO.ProjectGO.transform;
		GameObject box = new GameObject("Box");
		box.transform.parent = group.transform;
		box.transform.localPosition = new Vector3(1, 2, 3);
		Mesh mesh = new Mesh { name = "Tri", vertices = new[] { Vector3.zero, Vector3.up, Vector3.forward }, uv = new Vector2[3], triangles = new[] { 0, 1, 2 } };
		mesh.RecalculateNormals();
		box.AddComponent<MeshFilter>().sharedMesh = mesh;
		box.AddComponent<MeshCollider>().sharedMesh = mesh;
		Texture2D dots = new Texture2D(2, 2) { name = "Dots" };
		dots.SetPixel(0, 0, new Color(1, 0, 0, 1));
		box.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Paint", color = new Color(0, 1, 0, 1), mainTexture = dots };
		Toolset.BGColor = new Color(0.25f, 0.5f, 0.75f, 1);
		FileIO.ProjectSave();
		Frames();
		// projectsaving is already false one frame after ProjectSave.
		Assert.False(FileIO.projectsaving);
		Program.Setup(Data);
		// BGColor is set to black first, so the check below proves that the load restored it.
		Toolset.BGColor = Color.black;
		FileIO.ProjectSilentLoad("Room", Root);
		Frames(2);
		f = Find(FileIO.ProjectGO.transform, "Figure_Prefab").GetComponent<Figure>();
		Assert.Equal(("Ann", false, 1), (f.CharacterName, f.Gravity, f.CurrentTexture));
		Renderer body = Find(f, "Body").renderer;
		Assert.Equal(new Color(1, 0, 0, 1), body.sharedMaterial.color);
		// CurrentTexture 1 comes back as the Suit texture, and Gravity false comes back as a body
		// rigidbody without gravity.
		Assert.Equal("Suit", body.sharedMaterial.mainTexture.name);
		Assert.False(body.rigidbody.useGravity);
		Assert.Equal("Ann", f.gameObject.GetComponentsInChildren<TextMesh>()[0].text);
		// The hand is compared by world position, so both the pose and the figure's place at (2,
		// 0, 3) must return.
		Assert.Equal(hand, Find(f, "ControllerLeftHand").position);
		box = Find(FileIO.ProjectGO.transform, "Box").gameObject;
		Assert.Equal("Group", box.transform.parent.name);
		Assert.Equal(new Vector3(1, 2, 3), box.transform.localPosition);
		Assert.Equal(mesh.vertices, box.GetComponent<MeshFilter>().sharedMesh.vertices);
		Assert.Equal(mesh.normals, box.GetComponent<MeshCollider>().sharedMesh.normals);
		Assert.Equal(new Color(0, 1, 0, 1), box.renderer.sharedMaterial.color);
		Assert.Equal(dots.GetPixels(), ((Texture2D)box.renderer.sharedMaterial.mainTexture).GetPixels());
		Assert.Equal(new Color(0.25f, 0.5f, 0.75f, 1), Toolset.BGColor);
		//saving again writes no second copy
		FileIO.ProjectSave();
		Frames();
		Assert.Single(Directory.GetFiles(Path.Combine(FileIO.CurProjectFolder, "Meshes")));
		Assert.Single(Directory.GetFiles(Path.Combine(FileIO.CurProjectFolder, "Textures")));
	}
	
	[Fact]
	public void TexturesComeInAndGoOut()
	{
		FileIO.ProjectSilentCreate("Room", Root, false);
		Frames();
		Texture2D got = null;
		FileIO.LoadTexture(Png(Path.Combine(Root, "wood.png"), new Color(1, 0, 0, 1)), loaded => got = loaded[0].GetComponent<Image_Load>().Image);
		Frames();
		// The texture is named after the file without its extension, behind the (User) prefix,
		// while its copy in Textures keeps .png.
		Assert.Equal("(User) wood", got.name);
		Assert.Contains(got, AssetManager.UserTexture);
		Assert.True(File.Exists(Path.Combine(FileIO.CurProjectFolder, "Textures", "(User) wood.png")));
		AssetManager.CurrentImageToSave = got;
		FileIO.SaveTexture(Path.Combine(Root, "out.png"));
		Texture2D back = new Texture2D(1, 1);
		back.LoadImage(File.ReadAllBytes(Path.Combine(Root, "out.png")));
		Assert.Equal(got.GetPixels(), back.GetPixels());
		string gobos = Directory.CreateDirectory(Path.Combine(Data, "Resources", "Gobos")).FullName;
		Png(Path.Combine(gobos, "Spot.png"), Color.white);
		Png(Path.Combine(gobos, "Spot_None.png"), Color.white);
		FileIO.AssetReset();
		// AssetReset reads the Gobos folder under Data/Resources and leaves out Spot_None, so only
		// Spot is listed.
		Assert.Equal(new[] { "Spot" }, AssetManager.Gobos.Select(g => g.name));
	}
	
	[Fact]
	public void UnusedFilesAndGoneProjectsDropAndOneLoadRunsAtATime()
	{
		string log = Path.Combine(Data, "CurrentProjects.log");
		File.WriteAllText(log, "Gone::" + Path.Combine(Root, "gone_(SPACE)") + "\n");
		FileIO.ProjectSilentCreate("Room", Root, false);
		Frames();
		// Creating a project drops the log line for Gone, whose folder does not exist.
		Assert.DoesNotContain("Gone", File.ReadAllText(log));
		GameObject box = new GameObject("Box");
		box.transform.parent = FileIO.ProjectGO.transform;
		box.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Tri" };
		FileIO.ProjectSave();
		Frames();
		string tri = Path.Combine(FileIO.CurProjectFolder, "Meshes", "Tri.mesh");
		Assert.True(File.Exists(tri));
		Object.Destroy(box);
		Frames();
		FileIO.DeleteUnusedResourcesOnSave = true;
		FileIO.ProjectSave();
		Frames();
		// With DeleteUnusedResourcesOnSave set, saving after the box is destroyed removes
		// Tri.mesh, which nothing uses any more.
		Assert.False(File.Exists(tri));
		bool called = false;
		FileIO.LoadTexture(Path.Combine(Root, "a.mp3"), loaded => called = true);
		FileIO.LoadTexture(Png(Path.Combine(Root, "a.png"), Color.white));
		FileIO.LoadTexture(Png(Path.Combine(Root, "b.png"), Color.white));
		Frames();
		// The mp3 is not loaded and its callback never runs. Of the two PNGs requested in the same
		// frame, only a.png arrives.
		Assert.False(called);
		Assert.Equal(new[] { "(User) a.png" }, Directory.GetFiles(Path.Combine(FileIO.CurProjectFolder, "Textures")).Select(Path.GetFileName));
	}
}
