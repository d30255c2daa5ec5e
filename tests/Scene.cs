using System;
using System.IO;
using UnityEngine;
using Xunit;

//the scripts keep static state: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

//each test starts the app afresh from the example's host setup, with a data folder of its own
public class Scene
{
	protected string Root = Directory.CreateTempSubdirectory("scene").FullName;
	protected string Data;

	public Scene()
	{
		foreach (Type t in new[] { typeof(FileIO), typeof(Toolset), typeof(AssetManager), typeof(UndoClass) })
		{
			t.TypeInitializer.Invoke(null, null);
		}
		FGUI.LOCKMOUSE = false;
		Data = Directory.CreateDirectory(Path.Combine(Root, "Data")).FullName;
		Program.Setup(Data);
		FileIO.PreInit();
	}

	protected static void Frames(int n = 1)
	{
		for (int i = 0; i < n; i++)
		{
			Host.Frame();
		}
	}
}
