using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The file dialog FileIO.InitGUI opens: one window browsing folders from FileIO.dI, its form set by FileIO.GUIno.
/// </summary>
public class FileGUI : MonoBehaviour
{
	string fname = string.Empty;
	string libdir = Path.DirectorySeparatorChar.ToString();
	Vector2 scroll;
	
	void OnGUI()
	{
		//this window takes input while the others are locked
		GUI.enabled = true;
		FGUI.Window(100, new Rect((Screen.width - 480) / 2, (Screen.height - 400) / 2, 480, 400), Browse, FileIO.FBTitle);
	}
	
	void Browse(int id)
	{
		char sep = Path.DirectorySeparatorChar;
		int no = FileIO.GUIno;
		scroll = GUILayout.BeginScrollView(scroll);
		if(no == 4)
		{
			//the library by folder
			if(GUILayout.Button("Up"))
			{
				libdir = Path.GetDirectoryName(libdir) ?? libdir;
			}
			foreach(string d in FileIO.LibElements.SelectMany(e => e.Dirs).Distinct().Where(d => Path.GetDirectoryName(d) == libdir))
			{
				if(GUILayout.Button(Path.GetFileName(d)))
				{
					libdir = d;
				}
			}
			foreach(FileIO.LibraryElements e in FileIO.LibElements.Where(e => e.Dirs.Last() == libdir))
			{
				if(GUILayout.Button(new GUIContent(e.name, e.Thumbnail)))
				{
					Pick(e.Localassetpath);
				}
			}
		}
		else
		{
			if(no == 1)
			{
				foreach(FileIO.Projects p in FileIO.currentprojects)
				{
					if(GUILayout.Button(p.name))
					{
						Pick(p.projectfolder + sep + FileIO.projectdatafile);
					}
				}
			}
			GUILayout.Label(FileIO.dI.FullName);
			if(GUILayout.Button("Up"))
			{
				FileIO.dI = FileIO.dI.Parent ?? FileIO.dI;
			}
			foreach(DirectoryInfo d in FileIO.dI.GetDirectories())
			{
				if(GUILayout.Button(d.Name))
				{
					FileIO.dI = d;
				}
			}
			if(no == 0)
			{
				foreach(FileInfo f in FileIO.FileExt.Split(',').SelectMany(x => FileIO.dI.GetFiles(x)))
				{
					if(GUILayout.Button(f.Name))
					{
						Pick(f.FullName);
					}
				}
			}
		}
		GUILayout.EndScrollView();
		GUILayout.BeginHorizontal();
		if(no == 1 || no == 5 || no == 6)
		{
			fname = GUILayout.TextField(fname);
			if(GUILayout.Button(no == 1 ? "Create" : "Save") && fname != string.Empty)
			{
				Act(no, FileIO.dI.FullName);
			}
		}
		if(GUILayout.Button("Cancel"))
		{
			FileIO.CloseGUI();
		}
		GUILayout.EndHorizontal();
	}
	
	//loads the picked file; the load keeps its path through the closing
	void Pick(string file)
	{
		FileIO.path = file;
		FileIO.LoadHandle();
		FileIO.CloseGUI();
	}
	
	void Act(int no, string folder)
	{
		string target = folder + Path.DirectorySeparatorChar;
		if(no == 1)
		{
			FileIO.ProjectSilentCreate(fname, folder, false);
		}
		else if(no == 5)
		{
			FileIO.path = target + fname + (fname.EndsWith(".png") ? string.Empty : ".png");
			FileIO.SaveHandle();
		}
		else
		{
			//a free folder named as ProjectSilentCreate names it, registered and shown as a loaded project is
			target += FileIO.ProjectFolderName(fname, folder, false) + FileIO.projectfolderamend;
			FileIO.ProjectCreate(fname, target);
			FileIO.ProjectCopyData(target);
			FileIO.CurProjectFolder = target;
			FileIO.CurProjectName = fname;
			FileIO.ProjectRegister();
			FileIO.ProjectGO.name = "Project:" + fname;
			FileIO.ProjectSave();
		}
		FileIO.CloseGUI();
	}
}
