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
	
	//a library of one model beside the data folder, read as the app starts
	void Library(string dir, string name)
	{
		string lib = Path.Combine(Root, FileIO.libraryfolder);
		Directory.CreateDirectory(Path.Combine(lib, dir));
		File.WriteAllText(Path.Combine(lib, FileIO.libversiontextfile), "Version: 1.0");
		File.WriteAllBytes(Path.Combine(lib, dir, name + ".png"), new Texture2D(2, 2).EncodeToPNG());
		File.WriteAllText(Path.Combine(lib, dir, name + FileIO.AsstBundleExt), name);
		Rerun(typeof(FileIO));
		FileIO.PreInit();
	}
	
	[Fact]
	public void CreateProjectByNameNotWithoutOne()
	{
		FileIO.ProjectsMenu();
		Frames();
		Browse(Root);
		Press("Create");
		Assert.Single(Directory.GetDirectories(Root));
		Assert.True(DialogOpen());
		Type("My Room", "Create");
		Frames();
		Assert.True(File.Exists(Path.Combine(Root, "my_room_(SPACE)", FileIO.projectdatafile)));
		Assert.Contains("My Room::", File.ReadAllText(Path.Combine(Data, "CurrentProjects.log")));
		Assert.False(DialogOpen());
	}
	
	[Fact]
	public void LibraryModelIsPicked()
	{
		Library("Chairs", "Chair");
		GameObject[] got = null;
		FileIO.LoadFromLibrary(g => got = g);
		Frames();
		Press("Chairs");
		Press("Chair");
		Frames();
		Assert.Equal("Chair" + FileIO.ABPrefabName, got[0].name);
		Assert.Equal("Chair", got[0].transform.parent.name);
		Assert.Equal(3, got[0].GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Assert.Equal("Chair", got[0].renderer.sharedMaterial.name);
		Assert.Contains(got[0].renderer.sharedMaterial, AssetManager.UserMaterial);
		Assert.False(DialogOpen());
	}
}
