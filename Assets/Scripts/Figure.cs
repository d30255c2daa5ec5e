/*
 * Drives a posable figure made of child objects: five control points (head, hands, feet), a centre
 * controller, and tinted, textured body parts. GetControllers sorts the children into these roles,
 * then SettingsApply pushes the texture, tint, gravity and name onto the scene objects. Poses are
 * kept as local transforms in three sets: original (OCP), current (CPPos/CPRot) and last. The
 * Record and Restore methods copy poses between these sets. When the selection is only this
 * figure's controllers, a settings window edits the four settings. SettingsApply turns each
 * changed setting into an undo entry by comparing it with the OLD snapshot.
 */
using UnityEngine;
using System.Collections.Generic;

public class Figure : MonoBehaviour
{
	public int CurrentTexture =0;
	TextMesh namescript;
	public GameObject nameholder;
	public Texture2D[] Textures;
	public Texture2D[] BumpTextures;
	public Vector3 p1;
	public bool Gravity = true;
	public string CharacterName = string.Empty;
	public Color CharColor = Color.white;
	public Vector3[] CPPos = new Vector3[5];
	public Quaternion[] CPRot = new Quaternion[5];
	public Vector3[] OCPPos = new Vector3[5];
	public Quaternion[] OCPRot = new Quaternion[5];
	/// <summary>
	/// Last recorded pose, restored by RestoreLastPositions.
	/// </summary>
	Vector3[] LastCPPos = new Vector3[5];
	Quaternion[] LastCPRot = new Quaternion[5];
	/// <summary>
	/// First material of each non-controller renderer child, filled by GetControllers; tint and
	/// textures are written through these.
	/// </summary>
	List<Material> MatRefs = new List<Material>();
	/// <summary>
	/// Slots are 0 head, 1 left hand, 2 right hand, 3 left foot and 4 right foot, as assigned in
	/// GetControllers.
	/// </summary>
	Transform[] ControlPoints = new Transform[5];
	GameObject CentralPoint;
	bool cpvisible = true;
	ColorPick.Colorpicker ColorPick = new ColorPick.Colorpicker();
	List<Transform> allchildren = new List<Transform>();
	/// <summary>
	/// Settings window height when the sidebar is expanded; it is 50 when collapsed.
	/// </summary>
	float ExpandedHeight = 180;
	List<GUIContent> alltextures = new List<GUIContent>();
	/// <summary>
	/// A 1x1 swatch texture that shows the tint color on the settings button.
	/// </summary>
	Texture2D ColorEdit;
	GUIStyle ColorBox;
	public GUISkin SettingsSkin;
	private static ComboBox FigureTextureDrop = new ComboBox();
	bool ShowSettings = false;
	float SettingsWidth;
	float SettingsHeight;
	/// <summary>
	/// True while the material drop-down list is open; the other controls are inert then.
	/// </summary>
	bool ShowingMats;
	/// <summary>
	/// Texture index last applied by SetMaterials; if it differs from CurrentTexture, the drop-down
	/// has changed the texture.
	/// </summary>
	int LastTexture;
	string PName;
	string PrefabName = "Figure";
	/// <summary>
	/// Snapshot of the settings as last applied or read; SettingsApply compares against these to
	/// decide which changes become undo entries.
	/// </summary>
	public int OLDCurrentTexture;
	public bool OLDGravity;
	public string OLDCharacterName;
	public Color OLDCharColor;
	/// <summary>
	/// Oldest entry first; the last entry matches the current settings.
	/// </summary>
	List<UndoHistory> undohistory = new List<UndoHistory>();
	List<UndoHistory> redohistory = new List<UndoHistory>();
	
	void Awake()
	{
		// Display name used in the window title, with underscores shown as spaces.
		PName = PrefabName.Replace("_"," ");
		gameObject.name = PrefabName+FileIO.GOPrefabName;
		//Create texture for Color Selection
		ColorEdit = new Texture2D(1, 1, TextureFormat.RGB24, false);
		// The style makes the swatch a fixed 32x16 box with no margins.
		ColorBox = new GUIStyle();
		ColorBox.normal.background = ColorEdit;
		ColorBox.fixedWidth = 32f;
		ColorBox.fixedHeight = 16f;
		ColorBox.margin.left = 0;
		ColorBox.margin.right = 0;
		ColorBox.margin.top = 0;
		ColorBox.margin.bottom = 0;
	}
	
	// Use this for initialization
	void Start()
	{
		// Controllers must be found before the stored pose can be applied to them.
		GetControllers();
		RestorePrefabPositions();
	}
	
	void Previs()
	{
		// Places the figure at Toolset.DrawP1 and takes its current pose as the original, current
		// and last pose.
		Gravity = true;
		GetControllers();
		p1 = Toolset.DrawP1;
		transform.position = p1;
		RecordOriginalPositions();
	}
	
	void InitData()
	{
		Gravity = true;
		GetControllers();
		p1 = Toolset.DrawP1;
		transform.position = p1;
		RecordOriginalPositions();
		//Force Selection
		GameObject[] fobjs = CentralPoint.GetComponent<FigureControllerPoints>().OtherControls;
		// Replaces the selection with the centre controller's listed controls, so the new figure
		// arrives selected.
		Toolset.ForceSelectObjects.Clear();
		Toolset.ForceSelectObjects.AddRange(fobjs);
		Toolset.ForceSelect = true;
	}
	
	public void GetControllers()
	{
		// Rebuilds the drop-down labels from the texture names, one per index, so alltextures
		// lines up with Textures.
		MatRefs.Clear();
		alltextures.Clear();
		for (int i = 0;i< Textures.Length;i++)
		{
			GUIContent guic = new GUIContent(Textures[i].name);
			alltextures.Add(guic);
		}
		foreach (Transform trans in transform)
		{
			// Only rigidbody children tagged with FController are controllers; other rigidbody
			// children get the current gravity setting.
			if(trans.rigidbody)
			{
				if(trans.gameObject.tag.Contains("FController"))
				{
					switch(trans.gameObject.name)
					{
						case "FigureControllerCentre":
						CentralPoint = trans.gameObject;	
						break;
						case "ControllerHead":

						ControlPoints[0] = trans;
						// The name label sits under the head controller as FigureName, with a Text
						// child that holds the TextMesh.
						foreach(Transform chi in trans)
						{
							if(chi.gameObject.name == "FigureName")
							{
								nameholder = chi.gameObject;
								foreach(Transform ni in nameholder.transform)
								{
									if(ni.gameObject.name == "Text")
									{
										namescript = ni.gameObject.GetComponent<TextMesh>();
										break;
									}
								}
								break;
							}
						}

						break;
						case "ControllerLeftHand":
						ControlPoints[1] = trans; 
						break;
						case "ControllerRightHand":
						ControlPoints[2] = trans;
						break;
						case "ControllerLeftFoot":
						ControlPoints[3] = trans;
						break;
						case "ControllerRightFoot":
						ControlPoints[4] = trans;
						break;
					}
				}
				else
				{	
					trans.rigidbody.useGravity = Gravity;
				}
				
			}
			// Body parts are the non-controller renderers; the first material of each is kept and
			// tinted.
			if(trans.renderer && !trans.gameObject.tag.Contains("FController"))
			{
				//Store Mat References
				MatRefs.Add(trans.renderer.materials[0]);
				//Set Default colour
				trans.renderer.materials[0].color = CharColor;
			}
			allchildren.Add(trans);
		}
		// Applying settings here can also record undo entries if the values differ from the OLD
		// snapshot.
		SettingsApply();
	}
	
	public void RecordOriginalPositions()
	{
		// Each of the five slots must be filled by GetControllers first.
		for (int i =0;i<ControlPoints.Length;i++)
		{
			OCPPos[i] = ControlPoints[i].localPosition;
			OCPRot[i] = ControlPoints[i].localRotation;
			CPPos[i] = OCPPos[i];
			CPRot[i] = OCPRot[i];
			LastCPPos[i] = OCPPos[i];
			LastCPRot[i] = OCPRot[i];
		}
	}
	
	public void RecordPrefabPositions()
	{
		// Children are detached while the root moves so they keep their world placement; they are
		// then reattached, and their local poses are read relative to the new root.
		foreach(Transform child in allchildren)
		{
			child.parent = transform.parent;
		}
		//Adjust Centrepoint
		Vector3 cpos = CentralPoint.transform.position;
		// The root sits 1.15 below the centre controller; for example, a centre at y = 2.0 puts
		// the root at y = 0.85.
		transform.position = new Vector3(cpos.x,cpos.y - 1.15f,cpos.z);
		transform.rotation = CentralPoint.transform.rotation;
		foreach(Transform child in allchildren)
		{
			child.parent = transform;
		}
		//Record
		for (int i =0;i<ControlPoints.Length;i++)
		{
			CPPos[i] = ControlPoints[i].localPosition;
			CPRot[i] = ControlPoints[i].localRotation;
			LastCPPos[i] = CPPos[i];
			LastCPRot[i] = CPRot[i];
		}
	}
	
	public void RestoreOriginalPositions()
	{
		// Resets the controllers to the original pose without changing CPPos or LastCPPos.
		for (int i =0;i<ControlPoints.Length;i++)
		{
			ControlPoints[i].localPosition = OCPPos[i];
			ControlPoints[i].localRotation = OCPRot[i];
		}
	}
	
	public void RestoreLastPositions()
	{
		for (int i =0;i<ControlPoints.Length;i++)
		{
			CPPos[i] = LastCPPos[i];
			CPRot[i] = LastCPRot[i];
			ControlPoints[i].localPosition = CPPos[i];
			ControlPoints[i].localRotation = CPRot[i];
		}
		// Asks the toolset to refresh the selection after the controllers move.
		Toolset.SelectionRefresh = true;
	}
	
	public void RestorePrefabPositions()
	{
		for (int i =0;i<ControlPoints.Length;i++)
		{
			if(CPPos.Length> 0)
			{
				ControlPoints[i].localPosition = CPPos[i];
				ControlPoints[i].localRotation = CPRot[i];
				LastCPPos[i] = CPPos[i];
				LastCPRot[i] = CPRot[i];
			}
		}
		Toolset.SelectionRefresh = true;
	}
	
	public void ToggleFigureGizmos()
	{
		// Hides or shows the renderers of the five controllers and the centre point together, then
		// flips cpvisible.
		if(cpvisible)
		{
			for (int i =0;i<ControlPoints.Length;i++)
			{
				ControlPoints[i].renderer.enabled = false;
			}
			
			CentralPoint.renderer.enabled = false;

		}
		else
		{
			for (int i =0;i<ControlPoints.Length;i++)
			{
				ControlPoints[i].renderer.enabled = true;
			}
			
			CentralPoint.renderer.enabled = true;
		}
		cpvisible = !cpvisible;
	}
	
	void ShowEdit()
	{
		//Must return true if all objects selected are Figure Points and belong to a Figure.
		bool sValid = true;
		List<GameObject> figures = new List<GameObject>();
		// Any selected object not tagged exactly FController invalidates the whole set; parents
		// are gathered without duplicates.
		for (int i = 0;i<Toolset.Selections.Count;i++)
		{
			GameObject cobj = Toolset.Selections[i];
			if(cobj.tag == "FController")
			{
				if(!figures.Contains(cobj.transform.parent.gameObject))
				{
					figures.Add(cobj.transform.parent.gameObject);
				}
			}
			else
			{
				sValid = false;
				break;
			}
		}
		if(sValid)
		{
			// The panel shows only when all selected points belong to this one figure. Head and
			// hand of this figure give one parent and show it. Points from two figures give two
			// parents and hide it, and an empty selection gives none and hides it.
			if(figures.Count==1 && gameObject == figures[0])
			{
				// The snapshot is taken on opening so edits are measured from the values shown.
				GetSettings();
				ShowSettings = true;
			}
			else
			{
				ShowSettings = false;
			}
		}
		else
		{
			ShowSettings = false;
		}
		
		// An open color picker is closed when the panel hides.
		if(!ShowSettings && ColorPick.isActive)
		{
			ColorPick.CloseGui(true);
		}
	}
	
	void GetSettings()
	{
		OLDCurrentTexture = CurrentTexture;
		OLDGravity = Gravity;
		OLDCharacterName = CharacterName;
		OLDCharColor = CharColor;
	}
	//=============================
	// VARIABLE SETTINGS GUI
	void OnGUI()
	{
		if(ShowSettings)
		{
			FGUI.SetUp();
			GUI.skin = SettingsSkin;
			if(Toolset.expandsidebar)
			{
				SettingsHeight = ExpandedHeight;
			}
			else
			{
				SettingsHeight = 50;
			}
			SettingsWidth = Toolset.ToolTipRect.width;
			// Window 99 is placed directly under the transform panel and is drawn only when the
			// selection is not a group.
			if(!Toolset.GroupSelection)
			{
				Toolset.SettingsRect = FGUI.Window(99, new Rect( Toolset.TransformRect.x,
				Toolset.TransformRect.y+Toolset.TransformRect.height,
				SettingsWidth, SettingsHeight),
				Settings, string.Empty);						
			}			
		}
	}
	
	public void SetGravity()
	{
		// Gravity reaches only non-controller rigidbody children, so the controllers keep their
		// own setting.
		foreach(Transform trans in transform)
		{
			if(trans.rigidbody && !trans.gameObject.tag.Contains("FController"))
			{
				trans.rigidbody.useGravity = Gravity;
			}
		}
	}
	
	/// <summary>
	/// Called by the color picker by method name; it commits the picked color and runs
	/// SettingsApply so an undo entry is made.
	/// </summary>
	public void ColorPickSet()
	{
		CharColor = ColorPick.MainColor;
		SetMatColor(CharColor);
		SettingsApply();
	}
	
	public void SetMatColor(Color col)
	{
		// Also repaints the swatch texture shown on the settings button.
		ColorEdit.SetPixel(1,1, col);
		ColorEdit.Apply();
		foreach(Material mat in MatRefs)
		{
			mat.color = col;
		}
	}
	
	public void SetMaterials()
	{
		// Textures and BumpTextures are both indexed by CurrentTexture, so the index must be valid
		// in both.
		LastTexture = CurrentTexture;
		foreach(Material mat in MatRefs)
		{
			mat.SetTexture("_MainTex", Textures[CurrentTexture]);
			mat.SetTexture("_BumpMap", BumpTextures[CurrentTexture]);
		}
	}
	
	public void SetName()
	{
		// An empty name hides the label object and its children.
		if(CharacterName != string.Empty)
		{
			nameholder.SetActiveRecursively(true);
			namescript.text = CharacterName;
		}
		else
		{
			nameholder.SetActiveRecursively(false);
			namescript.text = string.Empty;
		}
	}
	
	void SettingsApply()
	{
		
		// Scene objects are updated first. Then each setting that differs from its OLD value
		// updates OLD and records one undo entry, so changing two settings at once records two
		// entries.
		SetMatColor(CharColor);
		SetMaterials();
		SetGravity();
		SetName();
		
		if(OLDCurrentTexture != CurrentTexture)
		{
			OLDCurrentTexture = CurrentTexture;
			RecordUndo();
		}
		if(OLDGravity != Gravity)
		{
			OLDGravity = Gravity;
			RecordUndo();
		}
		if(OLDCharacterName != CharacterName)
		{
			OLDCharacterName = CharacterName;
			RecordUndo();
		}
		if(OLDCharColor != CharColor)
		{
			OLDCharColor = CharColor;
			RecordUndo();
		}
	}
	
	void Settings(int windowID)
	{
		GUI.skin.box.fixedWidth = SettingsWidth;
		GUI.skin.box.fixedHeight = SettingsHeight;
		// The panel's box size at the window origin decides whether the mouse is over the panel,
		// stored in Toolset.OverPanel.
		Vector2 msize = GUI.skin.GetStyle("Box").CalcSize(new GUIContent(string.Empty));
		Rect mret = new Rect(0,0,msize.x,msize.y);
		if(mret.Contains(Event.current.mousePosition))
		{
			Toolset.OverPanel = true;
		}
		else
		{
			Toolset.OverPanel = false;
		}
		bool apply = false;
		if(!Toolset.expandsidebar)
		{
			GUILayout.BeginHorizontal();
			if(GUILayout.Button(string.Empty,"Expand-None"))
			{
				Toolset.expandsidebar = true;
			}
			GUILayout.Label(PName+" Settings");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		else
		{
			GUILayout.BeginHorizontal();
			if(GUILayout.Button(string.Empty,"Expand-Down"))
			{
				Toolset.expandsidebar = false;
			}
			GUILayout.Label(PName+" Settings");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Material:","LabelText");
			GUILayout.FlexibleSpace();
			// Space for the material drop-down is reserved here; the list itself is drawn after
			// the other rows so its open list lies above them.
			Rect droprect = GUILayoutUtility.GetRect(new GUIContent(string.Empty), GUI.skin.GetStyle("ListDropButtonT"));
			GUILayout.Space(8);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Tint Color : ","LabelText");
			GUILayout.FlexibleSpace();
			if(GUILayout.Button(new GUIContent(ColorEdit, string.Empty), ColorBox) && !ShowingMats)
			{
				ColorPick.NewColorPicker(CharColor, this, "ColorPickSet");
			}
			// While the picker is open, the tint is previewed each frame without SettingsApply; no
			// undo entry is made until SettingsApply next runs, as in ColorPickSet.
			if(ColorPick.isActive)
			{
				CharColor = ColorPick.MainColor;
				SetMatColor(CharColor);
			}
			GUILayout.Space(12);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Gravity : "+Gravity.ToString(), "LabelText");
			GUILayout.FlexibleSpace();
			// While the drop-down list is open, the toggle and name are drawn but changes to them
			// are ignored.
			if(ShowingMats)
			{
				GUILayout.Toggle(Gravity, string.Empty);
			}
			else
			{
				bool grav = GUILayout.Toggle(Gravity, string.Empty);
				if(grav != Gravity)
				{
					Gravity = !Gravity;
					apply = true;
				}
			}
			GUILayout.Space(12);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label("Figure Name: ", "LabelText");
			GUILayout.FlexibleSpace();
			if(ShowingMats)
			{
				GUILayout.Label(CharacterName,"NameTextfield");
			}
			else
			{
				// Names are limited to 120 characters, and an edit that contains any character
				// from the listed set is dropped.
				string text = GUILayout.TextField(CharacterName, 120, "NameTextfield");
				if(text != CharacterName && text.IndexOfAny("\\/:*?\"<>|\'(){}+%$?^@~|!#".ToCharArray()) == -1)
				{
					CharacterName = text;
					apply = true;
				}
			}
			GUILayout.Space(12);
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			
			FigureTextureDrop.ScrollList(droprect,
			                             ref ShowingMats,
			                             100,
			                             ref CurrentTexture, alltextures[CurrentTexture].text, alltextures.ToArray(),
			                             "ListDropButtonT", "ListDropBackT", "ListDropT");
			// A new pick from the drop-down shows up as CurrentTexture differing from LastTexture.
			if(LastTexture != CurrentTexture)
			{
				apply = true;
			}
			if(apply)
			{
				SettingsApply();
			}
		}
	}
	
	#region Undo
	/// <summary>
	/// Snapshot of the four editable settings.
	/// </summary>
	class UndoHistory
	{
		public int CurrentTexture;
		public bool Gravity;
		public string CharacterName;
		public Color CharColor;
	}
	
	UndoHistory GetUndoValues(UndoHistory newundo)
	{
		newundo.CurrentTexture = CurrentTexture;
		newundo.Gravity = Gravity;
		newundo.CharacterName = CharacterName;
		newundo.CharColor = CharColor;
		return newundo;
	}
	
	UndoHistory SetUndoValues(UndoHistory restoreundo)
	{
		CurrentTexture = restoreundo.CurrentTexture;
		Gravity = restoreundo.Gravity;
		CharacterName = restoreundo.CharacterName;
		CharColor = restoreundo.CharColor;
		// Syncing the OLD snapshot first stops SettingsApply from recording the restored state as
		// a new change.
		GetSettings();
		SettingsApply();
		return restoreundo;
	}
	
	public void RecordUndo()
	{
		// A new change discards all redo entries.
		redohistory.Clear();
		RemoveUndo();
		UndoHistory newundo = new UndoHistory();
		newundo = GetUndoValues(newundo);
		undohistory.Add(newundo);
		// Registers this figure with UndoClass after each entry.
		UndoClass.UndoRegister(this);
	}
	
	public void RemoveUndo()
	{
		// Trims the oldest entries down to UndoLength before appending; for example, with 12
		// entries and UndoLength 10, the two oldest go and the new entry makes 11.
		if(undohistory.Count >= UndoClass.UndoLength)
		{
			int a = undohistory.Count - UndoClass.UndoLength;
			for(int i = 0; i < a; i++)
			{
				undohistory.RemoveAt(0);
			}
		}
	}
	
	public void Undo()
	{
		// The top entry is the current state, so at least two are needed; for example, [A,B,C]
		// restores B, moves C to redo and leaves [A,B].
		if(undohistory.Count > 1)
		{
			UndoHistory restoreundo = undohistory[undohistory.Count-2];
			restoreundo = SetUndoValues(restoreundo);
			redohistory.Add(undohistory[undohistory.Count-1]);
			undohistory.RemoveAt(undohistory.Count-1);
		}
	}
	
	public void Redo()
	{
		// Restores the newest redo entry and moves it back on top of the undo list.
		if(redohistory.Count>0)
		{
			UndoHistory restoreundo = redohistory[redohistory.Count-1];
			restoreundo = SetUndoValues(restoreundo);
			undohistory.Add(redohistory[redohistory.Count-1]);
			redohistory.RemoveAt(redohistory.Count-1);
		}
	}
	#endregion
}
