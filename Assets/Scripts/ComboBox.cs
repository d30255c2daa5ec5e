/*
 * Draws a drop-down: the button toggles the caller-owned show flag, and while open a scrolling
 * list under it offers one button per entry, a click setting selected and closing the list.
 */
using UnityEngine;

/// <summary>
/// Drop-down list: a button showing the current entry, which opens a scrolling list of entries.
/// </summary>
public class ComboBox
{
	Vector2 scroll = Vector2.zero;
	
	public void ScrollList(Rect rect, ref bool show, float height, ref int selected, string text, GUIContent[] entries, GUIStyle buttonStyle, GUIStyle backStyle, GUIStyle listStyle)
	{
		if(GUI.Button(rect, text, buttonStyle))
		{
			show = !show;
		}
		if(show)
		{
			Rect listrect = new Rect(rect.x, rect.y + rect.height, rect.width, height);
			GUI.Box(listrect, string.Empty, backStyle);
			// Content height is one button height per entry, e.g. ten 20-pixel entries make 200
			// pixels in a 100-pixel view, so the list scrolls.
			scroll = GUI.BeginScrollView(listrect, scroll, new Rect(0, 0, rect.width - 16, entries.Length * rect.height));
			for(int i = 0; i < entries.Length; i++)
			{
				if(GUI.Button(new Rect(0, i * rect.height, rect.width - 16, rect.height), entries[i], listStyle))
				{
					selected = i;
					show = false;
				}
			}
			GUI.EndScrollView();
		}
	}
}
