using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using DialogueBox;
using UnityEngine;

//main IO class
public class FileIO : MonoBehaviour
{
	#region Classes
	public class Projects
	{
		//used to populate the file dialog with the current project list
		public string name;
		public string projectfolder;
	}
	
	public class LibraryElements
	{
		//used to contain local library instances
		public string name;
		public Texture2D Thumbnail;
		public string Localassetpath; //cannot be stored as Unity object as LibraryElements are loaded at launch
		public List<string> Dirs = new List<string>();
	}
	#endregion

	#region Bools / Static vars
	public static bool LOCKMOUSE = false;
	private static bool isCallback = false;
	
	//for loading and saving assets
	public const string AssetBundleExt = ".unity3d";
	public static GameObject[] LastLoaded;
	#endregion
	//define a custom call back method
	public delegate void LoadCallback(GameObject[] loaded);
	private static LoadCallback _CurLoadCallBack;

	#region Platform Settings
	//Main Paths and OS
	public static string PFolder = string.Empty;
	public static string AppDataFolder = string.Empty;
	public static string RootDir = "/";
	public static int OS = 0;
	public static float AppVersion = 1.05f; //Static Version format (Major.MinorMajor.MinorRevision.Build)

	public static bool Versioning = true;
	public static int VersioningMethod = 0; //set to 0 for strict matches only
	#endregion
	
	#region Project List Management

	private static string projectlistfile = "CurrentProjects.log"; //should be name of local file ending in .log, do not change buit is used in file lookups

	public static string projectfolderamend = "_(SPACE)"; //this is added to any project saved in order to differentiate it from other folders - do not change, provided to avoid complications of pre-existing folders of the same name

	public static string projectdatafile = "ProjectData.xml"; //do not change

	public static string projectXMLmainbodytag = "SpaceProject"; // can be changed as long as it has a match in projectsave/load -if this is changed you will lose all records in CurrenProjects.log as they will no longer load correctly (developer issue only since CurrentProject.log is over-written)
	
	public static string projectmeshfolder = "Meshes"; //do not change
	public static string projectmeshext = ".mesh"; //do not change

	public static string projecttexturefolder = "Textures"; //do not change

	//the currently registered projects and the open project
	public static List<Projects> currentprojects;
	public static GameObject ProjectGO;

	//GameObject Names
	public static string GOPrefabName = "_Prefab";
	public static bool DeleteUnusedResourcesOnSave = false;
	public static bool ClosingProject = false;
	
	//Material renaming prefix
	public static string userMTprefix = "(User) ";
	#endregion

	#region Library Management
	public static bool useLibAssetBundles = true;
	public static string libraryfolder = "LibraryModels"; //do not change

	public static string libversiontextfile = "LibraryVersion.log"; //do not change
	
	public static string ABPrefabName = "_AssetBundle";

	//Library Info
	public static float currentlibraryversion = 0.0f;
	public static string currentlibpath;
	public static List<LibraryElements> LibElements = new List<LibraryElements>();
	public static DirectoryInfo LibDI = null;
	static Dialogue libdialogue = new Dialogue();
	#endregion
	
	#region File Handling Variables
	//Texture Settings
	public static bool Mipmapping = true;
	public static bool MipmapBump = true;
	
	//Custom Folder stuff - store last used path/locations in Project / GUI
	public static string CurProjectFolder = string.Empty;
	public static string CurProjectName = string.Empty;
	
	public static bool isProject = false;
	
	//Model Import Settings
	public static float ModelMaxSize = 12.0f;
	public static float ModelMinSize = 0.3f;
	public static float ImportBumpStrength = 1.8f;
	public static bool EnforceSingleObj = false;
	
	public static string FileExt = string.Empty;
	public static string FBTitle = string.Empty;
	public static string path = string.Empty;
	public static string location = string.Empty;
	public static DirectoryInfo dI = null;
	public static int GUIno = 0;
	#endregion
	
	#region Load Bools
	private static bool MakeCollider = false;
	private static bool SaveToProject = false;
	#endregion
	
	#region Internal Bools
	//file handling class booleans
	private static bool Init = false;
	private static bool GUIisActive = false;
	private static bool LSHisActive = false;
	private static GameObject GuiGO;
	
	//project save bool (this can be used to check save result in the FGUIScreenshot
	public static bool projectsaving = false;
	#endregion
	
	public static void PreInit()
	{
		//Used to Initialize in correct order with Model and Asset References
		InitPlatform();
	}

	public static void ProjectsMenu()
	{
		if(!GUIisActive)
		{
			InitPlatform();//reinit just to be sure = may need a full init

			if (OS != 3)
			{	
				//read project file
				ProjectsRead();
	
				//setup the filedialog
				GUIno = 1;
	
				FileExt = string.Empty;
				FBTitle = "Open Existing or Create New Project";
	
				InitGUI(); //open the gui via FGUI
			}
		}
	}

	#region Project IO
	/// <summary>
	/// Rebuilds currentprojects from CurrentProjects.log and then rewrites the log. Entries whose
	/// folder can neither be found nor resolved are dropped, so the log prunes itself on each read.
	/// Each line is "name::folder", and the same name and folder pair is kept only once. Any
	/// exception, including a missing log on first run, aborts both the read and the rewrite and
	/// leaves the list empty but non-null.
	/// </summary>
	private static void ProjectsRead()
	{		
		//init the list
		currentprojects = new List<Projects>(); //static for now
		
		//a way of getting any slashes correct to target system
		char sep = Path.DirectorySeparatorChar;
		
		string targetslash = sep.ToString();

		//if the current projectfile is accessible put this in the project list with no reference to the actual projectdata file
		try
		{
			//load the "CurrentsProjects.log file
			StreamReader r = new StreamReader(FileIO.AppDataFolder + targetslash + projectlistfile);

			using (r)
			{
				string linetest;
				while ((linetest = r.ReadLine()) != null)
				{
					//a line without "::" is skipped, and so left out of the rewrite
					string[] strlist = Regex.Split(linetest, "::");
					if (strlist.Length < 2)
					{
						continue;
					}

					//get top level of the project in reverse
					string projdatafile = strlist[1] + targetslash + projectdatafile;
					string projtoplvl = string.Empty;

					// The recorded folder is trusted if it still exists. Otherwise the data file
					// is searched for upward from FileIO.location, and its directory becomes the
					// folder.
					if(!Directory.Exists(strlist[1]))
					{
						//does the projectdatafile exist at the recorded location
						projtoplvl = ResolvePath(projdatafile,FileIO.location,false); //retrieves full path if found in dir tree up from root
					
						//if so get the directory path of this file
						if(projtoplvl != string.Empty)
						{
							projtoplvl = Path.GetDirectoryName(projtoplvl);
						}
					}
					else
					{
						projtoplvl = strlist[1];
					}
					
					//if so add to the currentproject list (we will load it in the project GUI browser)
					if(projtoplvl!=string.Empty)
					{
						Projects tmpprjt = new Projects();
						tmpprjt.name = strlist[0];
						tmpprjt.projectfolder = projtoplvl;
						
						//check if this project is already in the project list - if so don't add it again
						bool isincurrentprojects = false;
						
						foreach(Projects pp in currentprojects)
						{
							if(pp.name == tmpprjt.name && pp.projectfolder == tmpprjt.projectfolder)
							{
								isincurrentprojects = true;
							}
						}
						
						if(!isincurrentprojects)
						{
							currentprojects.Add(tmpprjt);
						}					
					}
				}
				r.Close();
			}
			
			//store project files that can be accessed at the current locations
			StreamWriter w = new StreamWriter(FileIO.AppDataFolder + targetslash + projectlistfile);
			using(w)
			{
				foreach(Projects s in currentprojects)
				{
					w.WriteLine(s.name+"::"+s.projectfolder);
				}				
				w.Close();
			}

		}
		catch
		{ Debug.Log("The assets/projectlistfile could not be read > Possibly First visit"); }
	}
	
	/// <summary>
	/// Adds the open project (CurProjectName, CurProjectFolder) to the list if that exact pair is
	/// new, then rewrites the whole log. Reading first when the list is null stops the rewrite from
	/// wiping entries that were never loaded.
	/// </summary>
	public static void ProjectRegister()
	{
		if (currentprojects == null)
		{
			ProjectsRead();//re-read just in case the project was moved
		}

		char sep = Path.DirectorySeparatorChar;
		string targetslash = sep.ToString();
		
		//check if current project is in current project list - if not add it
		Projects curprj = new Projects();
		curprj.name = CurProjectName;
		curprj.projectfolder = CurProjectFolder;
		
		bool isincurrentprojects = false;
		
		foreach(Projects pp in currentprojects)
		{
			if(pp.name == curprj.name && pp.projectfolder == curprj.projectfolder)
			{
				isincurrentprojects = true;
			}
		}
		
		if(!isincurrentprojects)
		{
			currentprojects.Add(curprj);
		}
		
		//try and overwrite currentprojject file
		try
		{
			//store project files that can be accessed at the current locations
			StreamWriter w = new StreamWriter(FileIO.AppDataFolder + targetslash + projectlistfile);
			using(w)
			{
				foreach(Projects s in currentprojects)
				{
					w.WriteLine(s.name+"::"+s.projectfolder);
				}				
				w.Close();
			}
		}
		catch
		{
			Debug.Log("error writing project to projectlist");
		}
	}
	
	public static void Copy(string sourceDirectory, string targetDirectory)
	{
		DirectoryInfo diSource = new DirectoryInfo(sourceDirectory);
		DirectoryInfo diTarget = new DirectoryInfo(targetDirectory);
		
		CopyAll(diSource, diTarget);
	}
	
	public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
	{
		if (Directory.Exists(target.FullName) == false)
		{
			Directory.CreateDirectory(target.FullName);
		}
		
		// Copy each file into it's new directory.
		foreach (FileInfo fi in source.GetFiles())
		{
			fi.CopyTo(System.IO.Path.Combine(target.ToString(), fi.Name), true);
		}
		
		// Copy each subdirectory using recursion.
		foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
		{
			DirectoryInfo nextTargetSubDir =
				target.CreateSubdirectory(diSourceSubDir.Name);
			
			CopyAll(diSourceSubDir, nextTargetSubDir);
		}
	}
	
	public static void ProjectCopyData(string path)
	{
		//setup a correct slash for OS
		string targetslash;
		char sep = Path.DirectorySeparatorChar;
		targetslash = sep.ToString();

		//Copy textures over if they need it - from CurProjectDir to new dir
		if (Directory.Exists(CurProjectFolder + targetslash + projecttexturefolder))
		{
			Copy(CurProjectFolder + targetslash + projecttexturefolder, path + targetslash + projecttexturefolder);
		}
		
		//Copy the meshes over if the need it
		if (Directory.Exists(CurProjectFolder + targetslash + projectmeshfolder))
		{
			Copy(CurProjectFolder + targetslash + projectmeshfolder, path + targetslash + projectmeshfolder);
		}
	}
			
	/// <summary>
	/// Creates the project folder and a skeleton ProjectData.xml with empty data sections, then
	/// appends "name::path" to the project log. The name is XML-escaped only inside the XML, so a
	/// name containing "::" breaks the log split when the log is read. Appending here can create
	/// duplicates, which ProjectsRead removes on its next pass.
	/// </summary>
	public static void ProjectCreate(string name, string path)
	{
		#region project creation and register
		try
		{
			//Chreate a new project in the chosen dir - write xml
			//create the new directory
			Directory.CreateDirectory(path);
			
			//Chreate the xml	+ sets up root elements
			StreamWriter w = new StreamWriter(path + System.IO.Path.DirectorySeparatorChar + projectdatafile);
			using (w)
			{
				w.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
				w.WriteLine("<"+projectXMLmainbodytag+">");
				w.WriteLine("<Project_Info>");
				w.WriteLine("<Project_Name>" + SecurityElement.Escape(name) + "</Project_Name>");
				// DateTime.Now and the float values below use the current culture's formatting, so
				// the text written depends on the machine's locale.
				w.WriteLine("<Project_Created>" + DateTime.Now + "</Project_Created>");
				
				//version info
				if (Versioning)
				{
					w.WriteLine("<AppVersion>" + AppVersion + "</AppVersion>");
				}
				
				//library info
				if (useLibAssetBundles && currentlibraryversion != 0.0f)
				{
					w.WriteLine("<AssetLibVersion>" + currentlibraryversion + "</AssetLibVersion>");
				}
				
				w.WriteLine("<BGColor>" + Toolset.BGColor.r + ":" + Toolset.BGColor.g + ":" + Toolset.BGColor.b + ":" + Toolset.BGColor.a + "</BGColor>");
				w.WriteLine("<ACColor>" + Toolset.AmbientColor.r + ":" + Toolset.AmbientColor.g + ":" + Toolset.AmbientColor.b + ":" + Toolset.AmbientColor.a + "</ACColor>");
				w.WriteLine("</Project_Info>");
				
				w.WriteLine("<Scene_Heirarchy></Scene_Heirarchy>"); //all transform data is in the GameObject_Data block            
				
				w.WriteLine("<GameObject_Data></GameObject_Data>");
				w.WriteLine("<Material_Data></Material_Data>");
				w.WriteLine("<LibAsset_Data></LibAsset_Data>");
				w.WriteLine("</" + projectXMLmainbodytag + ">");

				w.Close();
			}

			//store project in list of projects - per session project log file
			StreamWriter y = new StreamWriter(FileIO.AppDataFolder + System.IO.Path.DirectorySeparatorChar + projectlistfile, true);
			using (y)
			{
				y.WriteLine(name + "::" + path); //name and location in same file
				y.Close();
			}
		}
		catch
		{
			Debug.Log("error either creating directory/writing project file/writing to assets/projectlist file");
		}

		#endregion
	}

	/// <summary>
	/// Creates the project under path in the folder ProjectFolderName names, plus "_(SPACE)", and
	/// then loads it. With replace the existing folder name is reused and ProjectCreate writes over
	/// its data file.
	/// </summary>
	public static void ProjectSilentCreate(string name, string path, bool replace)
	{
		InitPlatform();//reinit just to be sure = may need a full init

		//this is a hidden function - silent (no GUI) creation of a space and loading it
		#region Directory Setup
		if (OS != 3)
		{
			string foldername = ProjectFolderName(name, path, replace);
			string targetslash = Path.DirectorySeparatorChar.ToString();
			#endregion
			
			//create the project register and data file
			ProjectCreate(name, path + targetslash + foldername + projectfolderamend);

			//load the project into the scene
			FileIO.path = path + targetslash + foldername + projectfolderamend + targetslash + projectdatafile;
			LoadHandle();
		}
	}
	
	/// <summary>
	/// Builds a folder name from name: lower-cased, spaces turned to underscores, listed characters
	/// turned to spaces, runs of whitespace collapsed to one. Without replace, a name whose folder
	/// is already under path gets a free one from GenerateFolderName.
	/// </summary>
	public static string ProjectFolderName(string name, string path, bool replace)
	{
		//establish a correct directory
		string foldername = name.ToLower();
		foldername = foldername.Replace(" ", "_");
		
		//clean lettercase and check for 'illegal' entries - just a simple removal of problematic characters
		var regexSearch = "[\\*/:<>?|\"-&#]";
		var replaceChar = " ";
			
		var regex = new Regex(regexSearch);
		foldername = Regex.Replace(regex.Replace(foldername, replaceChar), @"\s+", " ");

		#region generate new folder name
		//some more painstaking checks for duplicate / overwrite issues here
		char sep = Path.DirectorySeparatorChar;
		string targetslash = sep.ToString();

		if (!replace)
		{
			// Example: with "room_(SPACE)" already present, the folder becomes "room_1". A
			// name such as "room_2" first loses its numeric suffix and then counts up from _1.
			foldername = GenerateFolderName(path + targetslash,foldername, projectfolderamend);
		}
		#endregion
		
		return foldername;
	}
	
	/// <summary>
	/// Looks up name in the project list, rebuilds the same folder name ProjectSilentCreate would,
	/// and loads from tpath or from a resolved moved location. A project folder under tpath that the
	/// list lacks is loaded too. When nothing is found it creates the project in place with replace
	/// set. If several entries share the name, the last one decides check.
	/// </summary>
	public static void ProjectSilentLoad(string name, string tpath)
	{
		InitPlatform();//reinit just to be sure = may need a full init

		//this is a hidden function - no GUI (used by browser version/with persistence)
		#region Directory Setup
		if (OS != 3)
		{
			char sep = Path.DirectorySeparatorChar;
			//check current project list for this
			string targetslash = sep.ToString();
			
			if(FileIO.currentprojects==null)
			{
				ProjectsRead();
			}
			
			bool check = false;
			string checkrtn = string.Empty;

			foreach (FileIO.Projects p in currentprojects)
			{
				if(p.name == name)
				{
					//establish a correct directory
					string foldername = ProjectFolderName(name, tpath, true);
					
					//check and go check it can really be loaded
					if (System.IO.Directory.Exists(tpath + targetslash + foldername + projectfolderamend))
					{
						checkrtn = tpath + targetslash + foldername + projectfolderamend;
						check = true;
					}
					else
					{
						string projdatafile = tpath + targetslash + foldername + projectfolderamend + targetslash + projectdatafile;
						
						//does the projectdatafile exist at the recorded location
						string projtoplvl = ResolvePath(projdatafile,tpath,false); //retrieves full path if found in dir tree up from root
						
						//if so get the directory path of this file
						if (projtoplvl != string.Empty)
						{
							checkrtn = Path.GetDirectoryName(projtoplvl);
							check = true;
						}
						else
						{
							checkrtn = FileIO.path;
							check = false;
						}
					}
				}
			}
			
			//a project folder under tpath that the log has lost is opened, not written over
			string found = tpath + targetslash + ProjectFolderName(name, tpath, true) + projectfolderamend;
			if (!check && File.Exists(found + targetslash + projectdatafile))
			{
				checkrtn = found;
				check = true;
			}
			
			if (check)
			{
				//load the project into the scene - the path is the current path + /ProjectData.xml
				path = checkrtn + targetslash + projectdatafile;
				LoadHandle();
			}
			else
			{
				// replace=true keeps the exact derived folder name, so a later silent load of the
				// same name finds it again.
				ProjectSilentCreate(name, tpath,true);
				#endregion
			}
		}
	}
	
	public static void ProjectSave()
	{
		//save current project
		//get a clean path based on current OS
		string tslash;
		char sep = Path.DirectorySeparatorChar;
		tslash = sep.ToString();
		
		path = CurProjectFolder + tslash + projectdatafile;
		SaveHandle();
	}
	
	public static void ProjectSaveAs()
	{
		if(!GUIisActive)
		{			
			InitPlatform();//reinit just to be sure = may need a full init

			if (OS != 3)
			{	
				GUIno = 6;
				
				FileExt = string.Empty;
				FBTitle = "Save Project As";
				
				InitGUI(); //open the gui via FGUI
			}
		}
	}
	#endregion

	#region AssetBundles for New Spaces
	/// <summary>
	/// Empties the per-project asset lists and reloads the gobos from Resources, skipping any
	/// texture named with "_None". It must run before a project load fills the lists again.
	/// </summary>
	public static void AssetReset()
	{
		//clears the Asset Manager - called before project load callbacks
		AssetManager.UsedAssetBundles.Clear();
		AssetManager.UserMesh = new List<Mesh>();
		AssetManager.UserTexture = new List<Texture2D>();
		AssetManager.UserMaterial = new List<Material>();
		
		//must always reload gobos
		AssetManager.Gobos = new List<Texture2D>();

		const string gobfolder = "Gobos";
		UnityEngine.Object[] gobs = Resources.LoadAll(gobfolder, typeof(Texture2D));			
		foreach (UnityEngine.Object t2d in gobs)
		{
			Texture2D tex = t2d as Texture2D;
			if (!tex.name.Contains("_None"))
			{
				AssetManager.Gobos.Add(tex);
			}
		}
		
		//cleanup memory
		AssetManager.CleanUp();
	}
	#endregion

	#region Internal Resource Management
	#region Delete project resources
	public static void DeleteMeshFromProject(string mname)
	{
		//setup a correct slash for OS
		string targetslash;
		char sep = Path.DirectorySeparatorChar;
		targetslash = sep.ToString();
		
		FileInfo t = new FileInfo(CurProjectFolder + targetslash + projectmeshfolder + targetslash + mname + projectmeshext);
		
		if(File.Exists(CurProjectFolder + targetslash + projectmeshfolder + targetslash + mname + projectmeshext))
		{
			t.Delete();
		}
	}
	
	public static void DeleteTextureFromProject(string tname)
	{
		//setup a correct slash for OS
		string targetslash;
		char sep = Path.DirectorySeparatorChar;
		targetslash = sep.ToString();
		
		FileInfo t = new FileInfo(CurProjectFolder + targetslash + projecttexturefolder + targetslash + tname + ".png");

		if(File.Exists(CurProjectFolder + targetslash + projecttexturefolder + targetslash + tname + ".png"))
		{
			t.Delete();
		}
	}
	#endregion
	
	#region Save
	#region Meshes and Materials to Project
	/// <summary>
	/// Writes each object's mesh, and its collider mesh when that is a different mesh, into the
	/// project Meshes folder. Each is renamed to the file name used, so the names tracked in
	/// AssetManager match the files. Without replace, names are made unique against the disk, the
	/// UserMesh list and earlier meshes in this call. Every object must have a MeshFilter.
	/// </summary>
	public static void SaveMeshesToProject(GameObject[] gos, bool replace)
	{
		List<string> internalnames = new List<string>();

		if (!replace)
		{
			//build a list of all mesh assets to check for name duplication - Mesh and Collider
			foreach (Mesh m in AssetManager.UserMesh)
			{
				internalnames.Add(m.name);
			}
		}
		
		//setup a correct slash for OS
		string targetslash;
		char sep = Path.DirectorySeparatorChar;
		targetslash = sep.ToString();
		
		//check meshes dir exists - create if it doesn't
		if (!Directory.Exists(CurProjectFolder + targetslash + projectmeshfolder))
		{
			Directory.CreateDirectory(CurProjectFolder + targetslash + projectmeshfolder);
		}
		
		//check textures dir exists - create if it doesn't
		if (!Directory.Exists(CurProjectFolder + targetslash + projecttexturefolder))
		{
			Directory.CreateDirectory(CurProjectFolder + targetslash + projecttexturefolder);
		}
		
		bool uniquecollider;
		
		foreach (GameObject o in gos)
		{
			uniquecollider = false;
			
			Mesh m = o.GetComponent<MeshFilter>().sharedMesh;
			
			if(o.GetComponent<MeshCollider>() != null)
			{
				// A collider that shares the render mesh's name is treated as the same mesh and
				// not written a second time.
				if(o.GetComponent<MeshCollider>().sharedMesh.name == m.name)
				{
					uniquecollider = false;
				}
				else
				{
					uniquecollider = true;
				}
			}
			
			string sframe = m.name;

			//handles both colliders and meshes from single object and internal duplication
			if (!replace)
			{
				//sframe now contains the assumed original filename and has a full testing of all files in the directory and the internaldirectory
				sframe = GenerateFileName((CurProjectFolder + targetslash + projectmeshfolder + targetslash),sframe,projectmeshext, internalnames);
				internalnames.Add(sframe);
			
			}
			//stream mesh to generated or original filename
			ProjectModelSave.WriteMesh(m, (CurProjectFolder + targetslash + projectmeshfolder + targetslash + sframe + projectmeshext));
			
			//overwrite mesh name with generated or original filename to guarantee no duplicate names in project tracked by AssetManager
			o.GetComponent<MeshFilter>().sharedMesh.name = sframe;
			
			//store unique meshes in AssetManager
			AssetManager.UserMesh.Add(o.GetComponent<MeshFilter>().sharedMesh);

			//if the collider has unique mesh information then save and process this separately
			if(uniquecollider)
			{
				Mesh cm = o.GetComponent<MeshCollider>().sharedMesh;

				sframe = cm.name;
			
				//repeat process for a collider mesh that is unique
				if (!replace)
				{
					//sframe now contains the assumed original filename and has a full testing of all files in the directory and the internaldirectory
					sframe = GenerateFileName((CurProjectFolder + targetslash + projectmeshfolder + targetslash),sframe,projectmeshext, internalnames);
					internalnames.Add(sframe);

				}
				//stream mesh to generated or original filename
				ProjectModelSave.WriteMesh(cm, (CurProjectFolder + targetslash + projectmeshfolder + targetslash + sframe + projectmeshext));
				
				//overwrite mesh name with generated or original filename to guarantee no duplicate names in project tracked by AssetManager
				o.GetComponent<MeshCollider>().sharedMesh.name = sframe;
				
				//store unique collider meshes in AssetManager
				AssetManager.UserMesh.Add(o.GetComponent<MeshCollider>().sharedMesh);
				
			}
		}
	}
	
	/// <summary>
	/// Removes "(Instance)", trims, and adds the user prefix to each shared material, then adds it
	/// to UserMaterial. Without replace, names clashing with UserMaterial or earlier materials in
	/// this call get a numeric suffix. Materials shared between objects are visited more than once
	/// and can be renamed and added again.
	/// </summary>
	public static void SaveMaterialsToProject(GameObject[] gos, bool replace)
	{
		if (!replace)
		{
			//build a list of all material names
			List<string> internalnames = new List<string>();

			foreach (Material m in AssetManager.UserMaterial)
			{
				internalnames.Add(m.name);
			}
				
			foreach (GameObject o in gos)
			{
				foreach (Material m in o.renderer.sharedMaterials)
				{
					//clean it first
					string cmn = m.name.Replace("(Instance)", string.Empty);
					cmn = cmn.Trim();
					m.name = cmn;
					
					//prepend the prefix
					if (!m.name.Contains(userMTprefix))
					{
						m.name = userMTprefix + m.name;
					}
					
					if (internalnames.Contains(m.name))
					{
						m.name = GenerateUniqueName(m.name, internalnames);
						internalnames.Add(m.name);
						AssetManager.UserMaterial.Add(m);
					}
					else
					{
						internalnames.Add(m.name);
						AssetManager.UserMaterial.Add(m);
					}
				}
			}
		}
		else
		{
			//just add them to the AssetManager and overwrite
			foreach (GameObject o in gos)
			{
				foreach (Material m in o.renderer.sharedMaterials)
				{
					//clean it first
					string cmn = m.name.Replace("(Instance)", string.Empty);
					cmn = cmn.Trim();
					m.name = cmn;
					
					//prepend the prefix
					if (!m.name.Contains(userMTprefix))
					{
						m.name = userMTprefix + m.name;
					}
					
					//no need to check for name uniqueness
					AssetManager.UserMaterial.Add(m);
				}
			}
		}
	
	}
	#endregion
	
	#region Textures to Project
	//only used to load textures asynchronous
	public static void LoadImageToProject(string path)
	{
		GameObject goimgloader = new GameObject("Texture Loader");
		Image_Load imgload = goimgloader.AddComponent("Image_Load") as Image_Load;
		imgload.Load_Image(path);
	}
	
	public static void SaveTextureToProject(Texture2D ct, bool replace, bool addtolib)
	{
		Texture2D[] ctlist = {ct};
		SaveTexturesToProject(ctlist, replace, addtolib);
	}
	
	/// <summary>
	/// Prefixes each texture name, makes it unique unless replace, writes a .png under Textures and
	/// renames the texture to the file name. It is tracked in UserTexture only when addtolib is
	/// set.
	/// </summary>
	public static void SaveTexturesToProject(Texture2D[] textures, bool replace, bool addtolib)
	{
		//setup a correct slash for OS
		string targetslash;
		char sep = Path.DirectorySeparatorChar;
		targetslash = sep.ToString();
		
		List<string> internalnames = new List<string>();
		
		if (!replace)
		{
			//build a list of all texture assets to check for name duplication
			foreach (Texture2D t in AssetManager.UserTexture)
			{
				internalnames.Add(t.name);
			}
		}
		
		//check texture dir exists - create if it doesn't
		if (!Directory.Exists(CurProjectFolder + targetslash + projecttexturefolder))
		{
			Directory.CreateDirectory(CurProjectFolder + targetslash + projecttexturefolder);
		}
			
		foreach (Texture2D m in textures)
		{
			//add a prefix to the name if its from the users machine and they haven't prepended one automatically when checked
			if (!m.name.Contains(userMTprefix))
			{
				m.name = userMTprefix + m.name;
			}
			
			string sframe = m.name;
			
			if (!replace)
			{
				//sframe now contains the assumed original filename and has a full testing of all files in the directory and the internaldirectory
				sframe = GenerateFileName((CurProjectFolder + targetslash + projecttexturefolder + targetslash), sframe, ".png", internalnames);
				internalnames.Add(sframe);
			}
			
			//stream texture to generated or original filename
			ProjectModelSave.WriteTexture(m, (CurProjectFolder + targetslash + projecttexturefolder + targetslash + sframe + ".png"));
			
			//overwrite texture name with generated or original filename to guarantee no duplicate names in project tracked by AssetManager
			m.name = sframe;
			
			//store unique textures in AssetManager
			if (addtolib)
			{
				AssetManager.UserTexture.Add(m);
			}
		}
	}
	#endregion
	#endregion

	#region Load
	#region AssetManager Management

	/// <summary>
	/// Copies each material and records the wrap mode of each standard texture. RestoreInternalMats
	/// reapplies these by index, so both calls must get the same array order and length.
	/// </summary>
	public static void BackUpInternalMats(Material[] mats)
	{
		//need a backup to restore when the gameObject is destroyed - important as asset bundle objects clone references
		AssetManager.OriginalMaterials = new List<Material>();
		AssetManager.TextureProps = new List<AssetManager.OrigTextureProps>();

		int j;
		string[] matTexTest = new string[] {"_MainTex", "_BumpMap", "_Cube", "_Illum"};
		
		for (j = 0; j < mats.Length; j++)
		{
			Material origmat = new Material(mats[j].shader);
			origmat.name = mats[j].name;
			origmat.CopyPropertiesFromMaterial(mats[j]);
			AssetManager.OriginalMaterials.Add(origmat);
				
			//test all common textures present in material, initiate on ref if so
			foreach (string testval in matTexTest)
			{
				if (origmat.HasProperty(testval) && origmat.GetTexture(testval) != null)
				{
					//build a 'not-instance' material copy
					AssetManager.OrigTextureProps origTF = new AssetManager.OrigTextureProps();
					
					origTF.texture = origmat.GetTexture(testval);
					
					origTF.wrap = origTF.texture.wrapMode;
					
					AssetManager.TextureProps.Add(origTF);
				}
			}
		}
	}

	/// <summary>
	/// Index j must match the backup order from BackUpInternalMats, or the wrong properties are
	/// copied. The wrap-mode loop does not depend on j and is repeated for every material.
	/// </summary>
	public static void RestoreInternalMats(Material[] mats)
	{
		//connect the assetbundle instance with the original gameObject
		for (int j = 0; j < mats.Length; j++)
		{
			mats[j].name = AssetManager.OriginalMaterials[j].name;
			mats[j].shader = AssetManager.OriginalMaterials[j].shader;
			mats[j].CopyPropertiesFromMaterial(AssetManager.OriginalMaterials[j]);
			
			//textures also need resetting fully since they have been cached
			//need to restore original wrapMode
			foreach (AssetManager.OrigTextureProps otp in AssetManager.TextureProps)
			{
				otp.texture.wrapMode = otp.wrap;
			}
		}
	}

	/// <summary>
	/// Makes each material unique by name in UserMaterial. A new name registers that material and
	/// its four standard textures. A known name swaps in the stored material, so objects share one
	/// instance. Because the array slots are replaced, the array is written back to go's renderer.
	/// </summary>
	public static void AllUniqueAssetsToManager(Material[] mats, GameObject go, bool stripsavetextures)
	{
		//strips material names and shares between objects so that correct instances are saved
		//extracts textures and shares between objects - so these objects are unified in AssetManager and also updates a passed material list
		for (int j = 0; j < mats.Length; j++)
		{
			//clean up the material names first;
			string cmn = mats[j].name.Replace("(Instance)", string.Empty);
			cmn = cmn.Replace("#", string.Empty);
			cmn = cmn.Trim();
			mats[j].name = cmn;
						
			if (AssetManager.UserMaterial.Find(item => item.name == mats[j].name) == null)
			{
				Texture2D tmptexref;

				AssetManager.UserMaterial.Add(mats[j]);
				
				if (mats[j].HasProperty("_MainTex") && mats[j].GetTexture("_MainTex") != null)
				{						
					tmptexref = mats[j].GetTexture("_MainTex") as Texture2D;
					
					if (stripsavetextures)
					{
						//get the original texture from AssetManager
						if (AssetManager.UserTexture.Find(item => item.name.Contains(userMTprefix + tmptexref.name + "_MainTex")) == null)
						{
							//create a GUI  texture
							Texture2D newusr = new Texture2D(tmptexref.width, tmptexref.height, TextureFormat.ARGB32, Mipmapping);
							newusr.SetPixels(tmptexref.GetPixels(0), 0);
							newusr.Apply(true);
							
							//assume all textures from instances have user prefix
							newusr.name = tmptexref.name + "_MainTex";
							
							//write texture and set to AssetManager
							FileIO.SaveTextureToProject(newusr, false, true);
							mats[j].SetTexture("_MainTex", newusr);
														
						}
						else
						{
							//update local go
							mats[j].SetTexture("_MainTex", AssetManager.UserTexture.Find(item => item.name.Contains(userMTprefix + tmptexref.name + "_MainTex")));
						}
					}
					else
					{
						//get the original texture from AssetManager - used if dont want to store textues in sketch
						if (AssetManager.UserTexture.Find(item => item.name == tmptexref.name) == null)
						{
							AssetManager.UserTexture.Add(tmptexref);
						}
						else
						{
							mats[j].SetTexture("_MainTex", AssetManager.UserTexture.Find(item => item.name == tmptexref.name));
						}
					}
				}
				
				if (mats[j].HasProperty("_BumpMap") && mats[j].GetTexture("_BumpMap") != null)
				{						
					
					tmptexref = mats[j].GetTexture("_BumpMap") as Texture2D;
					
					if (stripsavetextures)
					{
						//get the original texture from AssetManager
						if (AssetManager.UserTexture.Find(item => item.name.Contains(userMTprefix + tmptexref.name + "_BumpMap")) == null)
						{
							//create a GUI  texture
							Texture2D newusr = new Texture2D(tmptexref.width, tmptexref.height, TextureFormat.ARGB32, Mipmapping);
							newusr.SetPixels(tmptexref.GetPixels(0), 0);
							newusr.Apply(true);
							
							//assume all textures from instances have user prefix
							newusr.name = tmptexref.name + "_BumpMap";
							
							//write texture and set to AssetManager
							FileIO.SaveTextureToProject(newusr, false, true);
							mats[j].SetTexture("_BumpMap", newusr);
							
						}
						else
						{
							//update local go
							mats[j].SetTexture("_BumpMap", AssetManager.UserTexture.Find(item => item.name.Contains(userMTprefix + tmptexref.name + "_BumpMap")));
						}
					}
					else
					{
						//get the original texture from AssetManager - used if dont want to store textes in sketch
						if (AssetManager.UserTexture.Find(item => item.name == tmptexref.name) == null)
						{
							AssetManager.UserTexture.Add(tmptexref);
						}
						else
						{
							mats[j].SetTexture("_BumpMap", AssetManager.UserTexture.Find(item => item.name == tmptexref.name));
						}
					}
				}
				
				//a cubemap in the reflection slot is no 2D texture to share and stays as it is
				if (mats[j].HasProperty("_Cube") && mats[j].GetTexture("_Cube") as Texture2D != null)
				{
					tmptexref = mats[j].GetTexture("_Cube") as Texture2D;
					
					if (stripsavetextures)
					{
						//get the original texture from AssetManager
						if (AssetManager.UserTexture.Find(item => item.name.Contains(userMTprefix + tmptexref.name + "_Cube")) == null)
						{
							//create a GUI  texture
							Texture2D newusr = new Texture2D(tmptexref.width, tmptexref.height, TextureFormat.ARGB32, Mipmapping);
							newusr.SetPixels(tmptexref.GetPixels(0), 0);
							newusr.Apply(true);
							
							//assume all textures from instances have user prefix
							newusr.name = tmptexref.name + "_Cube";
							
							//write texture and set to AssetManager
							FileIO.SaveTextureToProject(newusr, false, true);
							mats[j].SetTexture("_Cube", newusr);
							
						}
						else
						{
							//update local go
							mats[j].SetTexture("_Cube", AssetManager.UserTexture.Find(item => item.name.Contains(userMTprefix + tmptexref.name + "_Cube")));
						}
					}
					else
					{
						//get the original texture from AssetManager - used if dont want to store textes in sketch
						if (AssetManager.UserTexture.Find(item => item.name == tmptexref.name) == null)
						{
							AssetManager.UserTexture.Add(tmptexref);
						}
						else
						{
							mats[j].SetTexture("_Cube", AssetManager.UserTexture.Find(item => item.name == tmptexref.name));
						}
					}
				}
			
				if (mats[j].HasProperty("_Illum") && mats[j].GetTexture("_Illum") != null)
				{
					tmptexref = mats[j].GetTexture("_Illum") as Texture2D;
					
					if (stripsavetextures)
					{
						//get the original texture from AssetManager
						if (AssetManager.UserTexture.Find(item => item.name.Contains(userMTprefix + tmptexref.name + "_Illum")) == null)
						{
							//create a GUI  texture
							Texture2D newusr = new Texture2D(tmptexref.width, tmptexref.height, TextureFormat.ARGB32, Mipmapping);
							newusr.SetPixels(tmptexref.GetPixels(0), 0);
							newusr.Apply(true);
							
							//assume all textures from instances have user prefix
							newusr.name = tmptexref.name + "_Illum";
							
							//write texture and set to AssetManager
							FileIO.SaveTextureToProject(newusr, false, true);
							mats[j].SetTexture("_Illum", newusr);
							
						}
						else
						{
							//update local go
							mats[j].SetTexture("_Illum", AssetManager.UserTexture.Find(item => item.name.Contains(userMTprefix + tmptexref.name + "_Illum")));
						}
					}
					else
					{
						//get the original texture from AssetManager - used if dont want to store textes in sketch
						if (AssetManager.UserTexture.Find(item => item.name == tmptexref.name) == null)
						{
							AssetManager.UserTexture.Add(tmptexref);
						}
						else
						{
							mats[j].SetTexture("_Illum", AssetManager.UserTexture.Find(item => item.name == tmptexref.name));
						}
					}
				}
				
			}
			else
			{
				//if material already exists then overwrite with AssetManager material
				Debug.Log("Overiding Prefab/AssetBundle Material " + mats[j].name);
				// Because new materials are added to UserMaterial above, a name repeated inside
				// the same array resolves to the first instance.
				mats[j] = AssetManager.UserMaterial.Find(item => item.name == mats[j].name);
			}	
		}
		
		if (go != null)
		{
			go.renderer.sharedMaterials = mats;
		}
	}

	public static void AllUniqueAssetsToManager(GameObject[] gos, bool stripsavetextures)
	{
		//loops through gameobjects and builds the material and texture lists using the above routine
		foreach (GameObject h in gos)
		{
			//sanitise and store meshes
			if (h.GetComponent<MeshFilter>() != null)
			{
				// Only "Instance" is removed, so a leftover "()" is kept in the name.
				var mshname = h.GetComponent<MeshFilter>().sharedMesh.name.Replace("Instance", string.Empty);
				mshname = mshname.Trim();

				//check if has been added to list or overwrite
				var rs = AssetManager.UserMesh.Find(item => item.name == mshname);

				if (rs == null)
				{
					h.GetComponent<MeshFilter>().sharedMesh.name = mshname;
					AssetManager.UserMesh.Add(h.GetComponent<MeshFilter>().sharedMesh);
				}
				else
				{
					h.GetComponent<MeshFilter>().sharedMesh = rs;
				}
			}

			if (h.GetComponent<Renderer>() != null)
			{
				AllUniqueAssetsToManager(h.renderer.sharedMaterials, h, stripsavetextures);
			}
		}
	}
	#endregion

	#region IO Load Dialogs
	public static void Load3dSettings(float Maxsize, float Minsize, float BumpStrength, bool ForceSingle)
	{
		//Change the Import Settings of the Obj Importer
		ModelMaxSize = Maxsize;
		ModelMinSize = Minsize;
		ImportBumpStrength = BumpStrength;
		EnforceSingleObj = ForceSingle;
	}
	
	public static void Load3d()
	{
		if(!GUIisActive)
		{
			InitPlatform();
			
			// An empty path opens the file dialog. A preset path loads directly and is cleared
			// afterwards.
			if (path == string.Empty)
			{
				GUIno = 0;
				
				FileExt = "*.obj,*.dae";
				FBTitle = "Import 3D Object / Mesh";
				
				InitGUI();
			}
			else
			{
				LoadHandle();
				path = string.Empty;
			}
		}
	}
	
	public static void Load3d(string _path)
	{
		path = _path;
		Load3d();
	}
	
	public static void Load3d(bool _makecol)
	{
		MakeCollider = _makecol;
		Load3d();
	}
	
	public static void Load3d(bool _makecol, bool _save)
	{
		MakeCollider = _makecol;
		SaveToProject = CheckSave(_save);
		Load3d();
	}
	
	/// <summary>
	/// The callback stays set until Loaded runs. A second request made before that replaces it.
	/// </summary>
	public static void Load3d(bool _makecol, bool _save, LoadCallback usercallback)
	{
		// Storing the callback and setting the flag must happen before Load3d, because a preset
		// path loads right away.
		_CurLoadCallBack = usercallback;
		isCallback = true;
		MakeCollider = _makecol;
		SaveToProject = CheckSave(_save);
		Load3d();
	}
	
	public static void Load3d(string _path, bool _makecol, bool _save)
	{
		path = _path;
		MakeCollider = _makecol;
		SaveToProject = CheckSave(_save);
		Load3d();
	}
	
	public static void Load3d(string _path, bool _makecol, bool _save, LoadCallback usercallback)
	{
		_CurLoadCallBack = usercallback;
		isCallback = true;
		path = _path;
		MakeCollider = _makecol;
		SaveToProject = CheckSave(_save);
		Load3d();
	}
	
	//Texture Load
	public static void LoadTexture()
	{
		if(!GUIisActive)
		{
			InitPlatform();
			
			if (path == string.Empty)
			{
				GUIno = 0;
				
				FileExt = "*.png,*.jpg";
				FBTitle = "Import Image / Texture";
				
				InitGUI();
			}
			else
			{
				LoadHandle();
				path = string.Empty;
			}
		}
	}
	
	public static void LoadTexture(LoadCallback usercallback)
	{
		_CurLoadCallBack = usercallback;
		isCallback = true;
		LoadTexture();
	}
	

	public static void LoadTexture(string _path, LoadCallback usercallback)
	{
		_CurLoadCallBack = usercallback;
		isCallback = true;
		path = _path;
		LoadTexture();
	}
	
	public static void LoadTexture(string _path)
	{
		path = _path;
		LoadTexture();
	}
	#endregion

	#region IO Save Dialogs
	//Texture Save
	public static void SaveTexture()
	{
		if(!GUIisActive)
		{
			InitPlatform();
			
			if (path == string.Empty)
			{
				GUIno = 5;
				
				FileExt = "*.png";
				FBTitle = "Save Image";
				
				InitGUI();
			}
			else
			{
				SaveHandle();
				path = string.Empty;
			}
		}
	}
	
	public static void SaveTexture(string _path)
	{
		path = _path;
		SaveTexture();
	}
	#endregion
	
	#region Load from Library
	public static void LoadFromLibrary()
	{
		if(!GUIisActive)
		{
			InitPlatform();
			
			// Clearing path makes sure the library dialog opens instead of an old path being
			// loaded.
			path = string.Empty;

			//land directly in library dialog
			GUIno = 4;
						
			FileExt = AssetBundleExt;
			FBTitle = "Import Library Model";
			
			InitGUI();
		}

	}
	
	public static void LoadFromLibrary(LoadCallback usercallback)
	{
		_CurLoadCallBack = usercallback;
		isCallback = true;
		LoadFromLibrary();
	}
	#endregion

	#endregion

	#region AssetBundle Support
	public static void RegisterLoadedAsset(string AssetName) //for destroying bundles in AssetBundleDestroy
	{
		AssetManager.UsedAssetBundles.Add(AssetName);
	}
	#endregion

	#region Library Support Functions
	/// <summary>
	/// Reads the library version from the text after the first ':' on the first line, parsed with
	/// en-US, then walks the library folder. The folder sits in the data folder on OSX and one
	/// level above it elsewhere. Any failure, or an empty library, switches library bundles off.
	/// </summary>
	private static void GetLibData()
	{
		//show dialogue
		libdialogue = new Dialogue();
		libdialogue.Message("Loading Library...",200,40,true);
		
		//set the library path based on OS
		if (FileIO.OS == 1)
		{
			//MACBOOK
			FileIO.LibDI = new System.IO.DirectoryInfo(FileIO.AppDataFolder + System.IO.Path.DirectorySeparatorChar + libraryfolder);
		}
		else
		{
			//WIN (else is linux but not yet implemented)
			FileIO.LibDI = new System.IO.DirectoryInfo(FileIO.AppDataFolder + System.IO.Path.DirectorySeparatorChar + ".." + System.IO.Path.DirectorySeparatorChar + libraryfolder);
		}

		try
		{
			//get the Library File and Version Number
			string textpath;
		
			if (FileIO.OS == 1)
			{
				//different path accessing on OSX
				textpath = FileIO.AppDataFolder + System.IO.Path.DirectorySeparatorChar + libraryfolder + System.IO.Path.DirectorySeparatorChar + libversiontextfile;					
			}
			else
			{
				//(else designates windows or linux)
				textpath = FileIO.AppDataFolder + System.IO.Path.DirectorySeparatorChar + ".." + System.IO.Path.DirectorySeparatorChar + libraryfolder + System.IO.Path.DirectorySeparatorChar + libversiontextfile;					
				Debug.Log(textpath);
			}

			using (StreamReader lv = new StreamReader(textpath))
			{
				string linetest = lv.ReadLine();
	
				string[] strlist = Regex.Split(linetest, ":");
				linetest = Regex.Replace(strlist[1], @"\s+", string.Empty);
				// en-US is fixed so that a "." decimal parses the same on every machine.
				currentlibraryversion = System.Convert.ToSingle(linetest.Trim(), new CultureInfo("en-US"));
				currentlibpath = LibDI.FullName;
								
				lv.Close ();

			
				//just load it no matter what version
				WalkLibrary(LibDI); //starts a study of the local library to populate the system

				if(LibElements.Count < 1)
				{
					Debug.Log("Could Not Find or Read Library");
					useLibAssetBundles = false;
				}
			
				LibDI = new DirectoryInfo(FileIO.currentlibpath);
				libdialogue.Disappear();
			}
		}
		catch
		{
			Debug.Log("Could Not Read Library Version Information >> Assuming No Library Installed");
			useLibAssetBundles = false;
			libdialogue.Disappear();
		}

	}
	
	/// <summary>
	/// Each .png found stands for one library asset. The bundle is expected beside it with the same
	/// name and .unity3d. Dirs gets every folder prefix under the library, for example "\a", then
	/// "\a\b". The thumbnail loads asynchronously into the element's index, so elements must not be
	/// reordered while loading. Subfolders are walked only when the files could be listed.
	/// </summary>
	private static void WalkLibrary(DirectoryInfo root)
	{
		FileInfo[] files = null;
		DirectoryInfo[] subDirs = null;
		
		int i = 0;
		// First, process all the files directly under this folder
		try
		{
			files = root.GetFiles("*.*");
		}
		// This is thrown if even one of the files requires permissions greater
		// than the application provides.
		catch (UnauthorizedAccessException e)
		{
			// This code just writes out the message and continues to recurse.
			Debug.Log("UnauthorizedAccessException to Asset Library :" + e);
		}
		catch (System.IO.DirectoryNotFoundException e)
		{
			Debug.Log("Missing Directory :" + e);
		}
		
		if (files != null)
		{
			foreach (FileInfo fi in files)
			{
				if(System.IO.Path.GetExtension(fi.FullName)==".png") //Look for thumbnails for each asset bundle
				{
					//get the name of the asset
					string nameofobj = fi.FullName;
					i = nameofobj.IndexOf(libraryfolder);
					// This relies on libraryfolder appearing in the full path. The first
					// occurrence is used, so a parent folder with the same name would cut the path
					// in the wrong place.
					nameofobj = nameofobj.Remove(0,i+libraryfolder.Length+1);
					// The element name is the thumbnail's file name without its extension and
					// folders; the asset path points to the matching bundle in the same folder.
					LibraryElements newle = new LibraryElements();
					newle.name = System.IO.Path.GetFileNameWithoutExtension(nameofobj);
					
					//set the asset locations for loading
					newle.Localassetpath = (root.ToString() + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileNameWithoutExtension(nameofobj) + FileIO.AssetBundleExt);
					
					//build the directory levels for when the model is added
					String[] dirname = System.IO.Path.GetDirectoryName(nameofobj).Split(new char[] { System.IO.Path.DirectorySeparatorChar });
					string mydirname = string.Empty;
					for (i = 0; i < dirname.Length; i++)
					{
						mydirname = mydirname + System.IO.Path.DirectorySeparatorChar + dirname[i];
						newle.Dirs.Add(mydirname);
					}
					LibElements.Add (newle);
					
					GameObject goimgloader = new GameObject("Library Image Loading");
					Image_Load imgload = goimgloader.AddComponent("Image_Load") as Image_Load;
					imgload.Load_ImageasLib(fi.FullName,(LibElements.Count)-1);
				}
			}
			
			// Now find all the subdirectories under this directory.
			subDirs = root.GetDirectories();
			
			foreach (DirectoryInfo dirInfo in subDirs)
			{
				// Resursive call for each subdirectory.
				WalkLibrary(dirInfo);
			}
		}
	}
	
	#endregion
	
	#region Catch All Functions
	#region IO Control Functions
	/// <summary>
	/// Dispatches a save on the extension of the static path. LSHisActive blocks re-entry until
	/// Saved resets it. A project save only starts a ProjectSave component, which finishes later.
	/// Unhandled extensions report failure at once through Saved(false).
	/// </summary>
	public static void SaveHandle()
	{
		if(!LSHisActive)
		{
			LSHisActive = true;
			
			GameObject goproj;
			
			bool success = false;

			switch (Path.GetExtension(path).ToLower())
			{
				case ".obj": break;
				case ".dae": break;
				case ".xml":
					//check and see if it's a project save file "ProjectData.xml"
					if (Path.GetFileName(path) == FileIO.projectdatafile)
					{
						//initialisation is done when load or create is called
						if (isProject)
						{
							//three stage save - 1. store textures in Asset Manager
							//2. store models / textures out to project file
							//3. create an XML of the hierarchy xmlmainhead - xmlhead - xmlbody
							
							//try out project save here
							goproj = new GameObject("Project:Saving");
							goproj.AddComponent("ProjectSave");
							ProjectSave prjsv = goproj.GetComponent<ProjectSave>();
							prjsv.PrjPath = path;
							
							success = true;
						}
						else
						{
							Debug.Log("Cannot Save a project that hasn't been initialised, created or loaded");
							Debug.Log(path);
							success = false;
						}
					}
					break;
				case ".jpg": break;
				case ".png":
					ProjectModelSave.WriteTexture(AssetManager.CurrentImageToSave,path);
					FileIO.Saved(true);
					success = true;
					break;
				case ".ogg": break;
				case ".mp3": break;
				case ".wav": break;
				case ".ogv": break;
				case ".mp4": break;
				case ".wmv": break;
			}
			
			if (!success)
			{
				Debug.Log("A Save Handler for this file type does not yet exist");
				FileIO.Saved(false);
			}
			
		}
	}
	
	/// <summary>
	/// Dispatches a load on the extension of path. Only one load or save runs at a time until
	/// Loaded or Saved clears LSHisActive. Loader components finish asynchronously and must call
	/// Loaded themselves; only unhandled types call Loaded(false) here. Loaders are parented to
	/// ProjectGO only when a project is open.
	/// </summary>
	public static void LoadHandle()
	{
		if(!LSHisActive)
		{
			LSHisActive = true;
			
			GameObject go;
			
			//loads the correct load function for each file type
			bool success = false;
					
			switch (Path.GetExtension(path).ToLower())
			{
				case ".obj":
						go = new GameObject(Path.GetFileNameWithoutExtension(path));
						
						if(isProject)
						{
							//this sets the parent GameObject to the open project
							go.transform.parent = FileIO.ProjectGO.transform;
						}

						go.AddComponent("OBJ");//for gameobject version
						OBJ goobj = go.GetComponent<OBJ>();//for gameobject version	- but uses same convention as browser version				
						
						goobj.objPath = path;
				
						goobj.MakeCollider = MakeCollider;
						goobj.SaveToProject = SaveToProject;
						
						success = true;
					break;
				case ".dae":
					
					go = new GameObject(Path.GetFileNameWithoutExtension(path));
					
					if(isProject)
					{
						//this sets the parent GameObject to the open project
						go.transform.parent = FileIO.ProjectGO.transform;
					}

					go.AddComponent("DAE");
					DAE godae = go.GetComponent<DAE>();
					
					godae.objPath = path;

					godae.MakeCollider = MakeCollider;
					godae.SaveToProject = SaveToProject;
					
					success = true;
					
					break;
				case ".xml":
					//check and see if it's a project save file "ProjectData.xml"
					if (Path.GetFileName(path) == FileIO.projectdatafile)
					{
						if (isProject)
						{
							//cleanup any open project
							Destroy(FileIO.ProjectGO);
							Resources.UnloadUnusedAssets();
							
							//dump the current asset manager
							AssetReset();
							//create a project gameobject
							ProjectGO = new GameObject("Project:Loading");
						
						}
						
						else
						{
							//dump the current asset manager
							AssetReset();
							//create a project gameobject
							ProjectGO = new GameObject("Project:Loading");
						}
						
						//try out project load here
						ProjectGO.AddComponent("ProjectLoad");
						ProjectLoad prjld =  ProjectGO.GetComponent<ProjectLoad>();
						prjld.PrjPath = path;
						
						success = true;
					}
					else
					{
						success = false;
					}
					
					break;
				case AssetBundleExt:
						//new file loader - setup a gameObject
						go = new GameObject(Path.GetFileNameWithoutExtension(path));

						if(isProject)
						{
							//this sets the parent GameObject to the open project
							go.transform.parent = FileIO.ProjectGO.transform;
						}
						go.AddComponent("AssetBundleLoad");
						AssetBundleLoad goab = go.GetComponent<AssetBundleLoad>();
						
						goab.BundlePath = path;
						
						goab.InstantiateGO = true;
	
						success = true;
					break;
				case ".jpg": 
					LoadImageToProject(path);
					success = true;
					break;
				case ".png":
					LoadImageToProject(path);
					success = true;
					break;
				case ".ogg": success = false; break;
				case ".mp3": success = false; break;
				case ".wav": success = false; break;
				case ".ogv": success = false; break;
				case ".mp4": success = false; break;
				case ".wmv": success = false; break;
			}
			
			if (!success)
			{
				Debug.Log("A Load Handler for this file type does not yet exist");
				FileIO.Loaded(false);
			}
		}
	}
	
	//these two functions are mostly control statements for the loaders, they are called by the seperate threads and coroutines 
	//to tell the FileIO class they have completed so we can apply callbacks and tidy up
	public static void Saved(bool success)
	{
		projectsaving = false;
		
		path = string.Empty;
		LSHisActive = false;
	}
	
	/// <summary>
	/// Runs the one-shot user callback only on success. The callback and its flag are cleared
	/// either way, along with path and the import options, so the next load starts from the
	/// defaults.
	/// </summary>
	public static void Loaded(bool success)
	{
		if (success && isCallback)
		{
			//calls the user supplied callback
			_CurLoadCallBack(LastLoaded);
			_CurLoadCallBack = null;
		}
		path = string.Empty;
		isCallback = false;
		LSHisActive = false;
		
		//controls for reverting to persitent assets - so plot cannot be distorted by prefab drag and drop
		MakeCollider = false;
		SaveToProject = false;
		
		Resources.UnloadUnusedAssets();
	}
	#endregion
	
	/// <summary>
	/// If a load or save is still running, its path and options are left alone so that it can
	/// complete.
	/// </summary>
	public static void CloseGUI()
	{
		if(GUIisActive)
		{
			Destroy(GuiGO);
			GUIisActive = false;

			//also need to reset the whole persistence of the fileIO or we get multiple calls
			if (!LSHisActive)
			{
				path = string.Empty;
				isCallback = false;
				MakeCollider = false;
				SaveToProject = false;
			}
							
			FGUI.LOCKMOUSE = false;
		}
	}
	
	//This is a form of path fixer - different on OS
	public static string ResolvePath(string filepath, string basepath, bool wwwload)
	{
		string fixpath = string.Empty;
		
		//Handles relative and absolute paths
		if (OS == 3 || basepath.Contains("http://"))
		{
			fixpath = basepath + filepath;
			
		}
		else
		{
			//strip what's passed in.
			filepath = filepath.Replace("file://", string.Empty);
			filepath = filepath.Replace("file:\\", string.Empty);
			basepath = basepath.Replace("file://", string.Empty);
			basepath = basepath.Replace("file:\\", string.Empty);
			
			//find which environment (mac or PC) we are in
			char sep = Path.DirectorySeparatorChar;
			string rightslash = sep.ToString();
			
			string wrongslash;
			
			// Whichever separator the platform does not use is treated as wrong, so paths stored
			// on Windows resolve on OSX and the reverse. Only filepath is normalised; basepath
			// keeps its slashes as passed.
			if (rightslash == "\\")
			{
				wrongslash = "/";
			}
			else
			{
				wrongslash = "\\";
			}
			
			//always check for correct slashes for the environment
			filepath = filepath.Replace(wrongslash, rightslash);
			
			if (System.IO.File.Exists(basepath + filepath))
			{
				fixpath = basepath + filepath;
			}
			else
			{
				if (System.IO.File.Exists(basepath + System.IO.Path.DirectorySeparatorChar + filepath))
				{
					fixpath = basepath + System.IO.Path.DirectorySeparatorChar + filepath;
				}
				//otherwise the filepath is fine and its actual
				else if (System.IO.File.Exists(filepath))
				{
					fixpath = filepath;
				}
				else
				{
					//otherwise Resolve absolute to relative paths
					//make building blocks of pathways - string of path split at the sldshes
					string[] strbuild = filepath.Split(rightslash.ToCharArray());
					string[] strloc = basepath.Split(rightslash.ToCharArray());

					bool checker = false;
					
					// Outer loop drops trailing base segments and the inner loop drops leading
					// file segments, so the first hit keeps the longest base prefix and then the
					// longest file suffix. Example: base "C:\A\B" and file "X\Y\P.xml" first try
					// "C:\A\B\X\Y\P.xml", then "C:\A\B\Y\P.xml", "C:\A\B\P.xml", and later "C:\A\X\Y\P.xml".
					// So a file named by another machine's path is found beside the base, and a
					// moved project folder beside its old location.
					for (int i = strloc.Length - 1; i >= 0; i--)
					{	
						for (int j = 0; j < strbuild.Length; j++)
						{
							if (!checker)
							{
								System.Text.StringBuilder tmppth = new System.Text.StringBuilder();
								
								for (int k = 0; k <= i; k++)
								{
									tmppth.Append(strloc[k]).Append(rightslash);
								}
								
								for (int l = j; l < strbuild.Length; l++)
								{
									tmppth.Append(strbuild[l]).Append(rightslash);
								}
								
								//remove trailing /
								tmppth.Remove(tmppth.Length - 1, 1);
								
								if (System.IO.File.Exists(tmppth.ToString()))
								{
									checker = true;
									fixpath = tmppth.ToString();
									break;
								}
							}
							
						}
						
						
						if (checker)
						{
							break;
						}
						
					}
					
				}
			}
			
			if (wwwload && fixpath != string.Empty)
			{
				fixpath = "file://" + fixpath;
			}
		}
		
		return fixpath;
	}

	#region Save File Functions needed to stay here

	/// <summary>
	/// Saving into a project is allowed only off the web player and only while a project is open;
	/// otherwise the save request is ignored.
	/// </summary>
	private static bool CheckSave(bool _save)
	{
		if (_save)
		{
			if (OS == 3)
			{
				//not available in the web player
				return false;
			}
			
			if (!isProject)
			{
				//only available when a project is loaded
				return false;
			}
			
			return true;
		}
		return false;
	}

	//checks the incoming file name against any already in the scene, generates a new valid filename
	private static string GenerateUniqueName(string sname, List<string> checkagainst)
	{
		if(sname.LastIndexOf("_") != -1)
		{
			var numpart = sname.LastIndexOf("_");
			var numpartsubbed = sname.Substring(numpart+1,sname.Length-(numpart+1));
			var number = 0;
			var isnumber = int.TryParse(numpartsubbed, out number);
			
			if (isnumber)
			{
				sname = sname.Replace("_"+numpartsubbed, string.Empty);
			}
					
		}
		
		string genname = sname;
		int count = 1;
		bool isValid = true;
		
		while (isValid)
		{
			if (checkagainst.Contains(genname))
			{
				genname = sname + "_" + count.ToString();
				count++;
			}
			else
			{
				isValid = false;
			}
		}
		
		return genname;
	}
	
	/// <summary>
	/// Tests basefolder+name+amend, so basefolder must end with a separator.
	/// </summary>
	private static string GenerateFolderName(string basefolder, string foldername, string amend)
	{
		//checks for numbers - adds _1 , _2 etc
		if(foldername.LastIndexOf("_") != -1)
		{
			var numpart = foldername.LastIndexOf("_");
			var numpartsubbed = foldername.Substring(numpart+1,foldername.Length-(numpart+1));
			var number = 0;
			var isnumber = int.TryParse(numpartsubbed, out number);
			
			if (isnumber)
			{
				foldername = foldername.Replace("_"+numpartsubbed, string.Empty);
			}
					
		}

		string genname = foldername;
		int count = 1;
		bool isValid = true;
		
		while (isValid)
		{
			if (Directory.Exists(basefolder + genname + amend))
			{
				genname = foldername + "_" + count.ToString();
				count++;
			}
			else
			{
				isValid = false;
			}
		}

		return genname;
	}
	
	//registers all loaded objects and textures and generates new filenames if they already exist as filenames
	private static string GenerateFileName(string basefolder, string origname, string ext, List<string> internalnames)
	{
		//check for numbers - remove these and add back in file registry following the regular process
		if(origname.LastIndexOf("_") != -1)
		{
			var numpart = origname.LastIndexOf("_");
			var numpartsubbed = origname.Substring(numpart+1,origname.Length-(numpart+1));
			var number = 0;
			var isnumber = int.TryParse(numpartsubbed, out number);
		
			if (isnumber)
			{
				// Replace removes every occurrence of "_<n>", not only the last one, so "a_2b_2"
				// becomes "ab".
				origname = origname.Replace("_"+numpartsubbed, string.Empty);
			}
					
		}
		
		bool dolocaltest = false;
		if (internalnames != null)
		{
			dolocaltest = true;
		}
		
		//check for existing file names - rename with _1 / _2 / _3 etc
		string genname = origname;
		int count = 1;
		bool isValid = true;
		
		if (dolocaltest)
		{
			//this checks the directory - but also the internal list to this asset save session
			while (isValid)
			{
				if(File.Exists(basefolder + genname + ext) || internalnames.Contains(genname))
				{
					genname = origname + "_" + count.ToString();
					count++;
				}
				else
				{
					isValid = false;
				}
			}
		}
		else
		{
			//this tests the directory only
			while (isValid)
			{
				if(File.Exists(basefolder + genname + ext))
				{
					genname = origname + "_" + count.ToString();
					count++;
				}
				else
				{
					isValid = false;
				}
			}
		}
		
		return genname;
	}
	
	#endregion
	
	private static void InitGUI()
	{
		if(!GUIisActive)
		{
			GuiGO = new GameObject("BrowserGUI");
			GuiGO.AddComponent("FileGUI");
			GUIisActive = true;
			
			FGUI.LOCKMOUSE = true;
		}
	}

	//used for Platform Dependency Checking
	private static void InitPlatform()
	{
		if(!Init)
		{
			//general to all platforms
			AppDataFolder = Application.dataPath;
			
			//Settings per OS and file checks
			switch (Application.platform)
			{
				case RuntimePlatform.WindowsPlayer: OS = 0; break;
				case RuntimePlatform.WindowsEditor: OS = 0; break;
				case RuntimePlatform.OSXDashboardPlayer: OS = 1; break;
				case RuntimePlatform.OSXPlayer: OS = 1; break;
				case RuntimePlatform.OSXEditor: OS = 1; break;
				case RuntimePlatform.WiiPlayer: OS = 2; break;
				case RuntimePlatform.IPhonePlayer: OS = 2; break;
				case RuntimePlatform.XBOX360: OS = 2; break;
				case RuntimePlatform.PS3: OS = 2; break;
				case RuntimePlatform.Android: OS = 2; break;
				case RuntimePlatform.WindowsWebPlayer: OS = 3; break;
				case RuntimePlatform.OSXWebPlayer: OS = 3; break;
			}
			
			//not a web player
			if (OS < 3)
			{
				try
				{
					PFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					RootDir = Path.GetPathRoot(PFolder);
					//for now - can be changed in initDir
					location = PFolder;
				}
				catch
				{
					PFolder = string.Empty;
					RootDir = "/";
					location = AppDataFolder;
				}
			}
			else
			{
				PFolder = string.Empty;
				RootDir = "/";
				//for now - can be changed in initDir
				location = AppDataFolder;
			}
			
			//OS independant method for the current path 
			dI = new DirectoryInfo(location);
		
			//get all prefabs and constructions up front
			UnityEngine.Object[] alltypes = Resources.FindObjectsOfTypeAll(typeof(GameObject));
			AssetManager.ProjectPrefabs = new List<UnityEngine.Object>();

			foreach (UnityEngine.Object g in alltypes)
			{
				if (g.name.Contains(GOPrefabName))
				{
					AssetManager.ProjectPrefabs.Add(g);
				}
			}

			
			//get any library data
			if(useLibAssetBundles && (OS < 3))
			{
				try
				{
					GetLibData();
				}
				catch
				{
					Debug.Log("Library Could Not Be Found");
					useLibAssetBundles = false;
				}
			}
			
			//reinitialise the locat info after any library location overrides
			dI = new DirectoryInfo(location);
			
			Init = true;
		}
		
	}
	#endregion

	#endregion
}
