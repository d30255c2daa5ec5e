using System;
using System.IO;
using System.Reflection.Emit;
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
			Rerun(t);
		}
		FGUI.LOCKMOUSE = false;
		Data = Directory.CreateDirectory(Path.Combine(Root, "Data")).FullName;
		Program.Setup(Data);
		FileIO.PreInit();
	}

	//runs a type initializer again (reflection's Invoke runs it only once)
	protected static void Rerun(Type t)
	{
		DynamicMethod d = new DynamicMethod("Rerun", null, null, t, true);
		ILGenerator il = d.GetILGenerator();
		il.Emit(OpCodes.Call, t.TypeInitializer);
		il.Emit(OpCodes.Ret);
		d.Invoke(null, null);
	}

	protected static void Frames(int n = 1)
	{
		for (int i = 0; i < n; i++)
		{
			Host.Frame();
		}
	}
}
