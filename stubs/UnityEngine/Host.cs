//stand-in for the Unity engine: the host's side (not Unity's own), for the example and the tests
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		public class Control
		{
			public string Kind, Text, Style;
			public bool Enabled;
			public override string ToString() { return Kind + " \"" + Text + "\" [" + Style + "]" + (Enabled ? string.Empty : " (disabled)"); }
		}

		class Reply
		{
			public string Key;
			public object Value;
			public int Skip;
		}

		//the controls that the last OnGUI pass drew
		public static List<Control> Controls = new List<Control>();
		static List<Control> drawing = new List<Control>();
		static List<Reply> replies = new List<Reply>(), current = new List<Reply>();

		public static string DataPath { set { Application.dataPath = value; } }
		public static Vector2 Mouse { set { Event.current.mousePosition = value; } }

		//a prefab asset: out of the scene, so it runs no messages
		public static GameObject Asset(string name)
		{
			return new GameObject(name) { asset = true };
		}

		//answers a control on the next pass, found by its text or its style's name: no value presses a button,
		//a bool sets a toggle, a string types into a text field, a number sets a slider; nth skips earlier matches
		public static void Answer(string key, object value = null, int nth = 0)
		{
			replies.Add(new Reply { Key = key, Value = value, Skip = nth });
		}

		static string KindOf(object value)
		{
			return value == null ? "Button" : value is bool ? "Toggle" : value is string ? "TextField" : "Slider";
		}

		internal static void Draw(string kind, string text, GUIStyle style)
		{
			drawing.Add(new Control { Kind = kind, Text = text, Style = style.name, Enabled = GUI.enabled });
		}

		internal static object Answered(string kind, string text, GUIStyle style)
		{
			Draw(kind, text, style);
			foreach (Reply r in current)
			{
				if (GUI.enabled && KindOf(r.Value) == kind && (r.Key == text || r.Key == style.name) && r.Skip-- == 0)
				{
					current.Remove(r);
					return r.Value ?? true;
				}
			}
			return null;
		}

		//Start, Update, OnGUI, then the destroys
		public static void Frame()
		{
			List<MonoBehaviour> live = GameObject.all.Where(g => g.Live).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
			Func<MonoBehaviour, bool> runs = b => b.enabled && !b.destroyed && b.gameObject.Live;
			foreach (MonoBehaviour b in live.Where(b => !b.started))
			{
				if (runs(b))
				{
					b.started = true;
					b.Call("Start", null);
				}
			}
			foreach (MonoBehaviour b in live.Where(b => b.started))
			{
				if (runs(b))
				{
					b.Call("Update", null);
				}
			}
			current = replies;
			replies = new List<Reply>();
			drawing = new List<Control>();
			foreach (MonoBehaviour b in live.Where(b => b.started))
			{
				if (runs(b))
				{
					GUI.skin = null;
					GUI.enabled = true;
					b.Call("OnGUI", null);
				}
			}
			Controls = drawing;
			Object.Flush();
		}

		//empties the scene; prefab assets stay
		public static void Clear()
		{
			foreach (GameObject g in GameObject.all.Where(g => !g.asset && g.transform.parent == null).ToList())
			{
				Object.DestroyImmediate(g);
			}
			Object.pending.Clear();
			Controls.Clear();
		}
	}
}
