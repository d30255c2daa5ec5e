//stand-in for the Unity engine: the immediate-mode GUI; each control is recorded for the host, who may answer it
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIContent
	{
		public string text = string.Empty;
		public Texture image;
		public string tooltip = string.Empty;

		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset margin = new RectOffset();
		public float fixedWidth, fixedHeight;

		public Vector2 CalcSize(GUIContent content)
		{
			return new Vector2(fixedWidth > 0 ? fixedWidth : 8 * content.text.Length + 16, fixedHeight > 0 ? fixedHeight : 20);
		}

		public static implicit operator GUIStyle(string styleName) { return GUI.skin.GetStyle(styleName); }
	}

	public class GUISkin : Object
	{
		Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		//a style of that name, made on first use
		public GUIStyle GetStyle(string styleName)
		{
			if (!styles.ContainsKey(styleName))
			{
				styles[styleName] = new GUIStyle { name = styleName };
			}
			return styles[styleName];
		}

		public GUIStyle box { get { return GetStyle("box"); } }
		public GUIStyle button { get { return GetStyle("button"); } }
		public GUIStyle label { get { return GetStyle("label"); } }
		public GUIStyle toggle { get { return GetStyle("toggle"); } }
		public GUIStyle textField { get { return GetStyle("textfield"); } }
		public GUIStyle window { get { return GetStyle("window"); } }
		public GUIStyle horizontalSlider { get { return GetStyle("horizontalslider"); } }
	}

	public class Event
	{
		public static Event current = new Event();
		public Vector2 mousePosition;
	}

	public static class GUI
	{
		static GUISkin custom;
		static GUISkin builtin = new GUISkin();
		public static bool enabled = true;
		public delegate void WindowFunction(int id);

		//null gives the default skin
		public static GUISkin skin { get { return custom ?? builtin; } set { custom = value; } }

		/// <summary>
		/// Runs the window body at once and returns the rect unchanged, so the window never moves,
		/// while Unity returns the dragged rect.
		/// </summary>
		public static Rect Window(int id, Rect rect, WindowFunction func, string text)
		{
			Host.Draw("Window", text, skin.window);
			GUILayoutUtility.next = 0;
			func(id);
			return rect;
		}

		public static bool Button(Rect rect, string text, GUIStyle style = null) { return Button(rect, new GUIContent(text), style); }
		public static bool Button(Rect rect, GUIContent content, GUIStyle style = null) { return Host.Answered("Button", content.text, style ?? skin.button) != null; }
		public static void Label(Rect rect, string text, GUIStyle style = null) { Host.Draw("Label", text, style ?? skin.label); }
		public static void Box(Rect rect, string text, GUIStyle style = null) { Host.Draw("Box", text, style ?? skin.box); }

		public static bool Toggle(Rect rect, bool value, string text, GUIStyle style = null)
		{
			object a = Host.Answered("Toggle", text, style ?? skin.toggle);
			return a == null ? value : Convert.ToBoolean(a);
		}

		public static string TextField(Rect rect, string text, int maxLength, GUIStyle style = null)
		{
			string a = (string)Host.Answered("TextField", text, style ?? skin.textField) ?? text;
			return maxLength >= 0 && a.Length > maxLength ? a.Substring(0, maxLength) : a;
		}

		public static float HorizontalSlider(Rect rect, float value, float leftValue, float rightValue)
		{
			object a = Host.Answered("Slider", string.Empty, skin.horizontalSlider);
			return a == null ? value : Math.Clamp(Convert.ToSingle(a), leftValue, rightValue);
		}

		/// <summary>
		/// The scroll position comes back unchanged, since nothing scrolls in this stub.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class GUILayoutUtility
	{
		internal static float next;

		//controls stack downwards
		public static Rect GetRect(GUIContent content, GUIStyle style)
		{
			Vector2 size = style.CalcSize(content);
			next += size.y;
			return new Rect(0, next - size.y, size.x, size.y);
		}
	}

	public static class GUILayout
	{
		static Rect Next(string text, GUIStyle style) { return GUILayoutUtility.GetRect(new GUIContent(text), style); }
		/// <summary>
		/// Groups do nothing in this stub, so controls between BeginHorizontal and EndHorizontal
		/// still stack downwards, where Unity places them side by side.
		/// </summary>
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		/// <summary>
		/// Adds no space, unlike Unity.
		/// </summary>
		public static void Space(float pixels) { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
		public static void EndScrollView() { }
		public static bool Button(string text, GUIStyle style = null) { return GUI.Button(Next(text, style ?? GUI.skin.button), text, style); }
		public static bool Button(GUIContent content, GUIStyle style = null) { return GUI.Button(GUILayoutUtility.GetRect(content, style ?? GUI.skin.button), content, style); }
		public static void Label(string text, GUIStyle style = null) { GUI.Label(Next(text, style ?? GUI.skin.label), text, style); }
		public static bool Toggle(bool value, string text, GUIStyle style = null) { return GUI.Toggle(Next(text, style ?? GUI.skin.toggle), value, text, style); }
		public static string TextField(string text, int maxLength = -1, GUIStyle style = null) { return GUI.TextField(Next(text, style ?? GUI.skin.textField), text, maxLength, style); }
		public static float HorizontalSlider(float value, float leftValue, float rightValue) { return GUI.HorizontalSlider(Next(string.Empty, GUI.skin.horizontalSlider), value, leftValue, rightValue); }
	}
}
