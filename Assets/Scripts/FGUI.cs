using UnityEngine;

/// <summary>
/// Shared window drawing: while a file dialog holds the mouse, the other windows take no input.
/// </summary>
public class FGUI
{
	public static bool LOCKMOUSE = false;
	
	public static void SetUp()
	{
		GUI.enabled = !LOCKMOUSE;
	}
	
	public static Rect Window(int id, Rect rect, GUI.WindowFunction func, string title)
	{
		return GUI.Window(id, rect, func, title);
	}
}
