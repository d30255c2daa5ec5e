/*
 * Shows one message at a time: Message destroys any earlier window, then creates an object whose
 * MessageWindow draws the text each GUI pass, centred or at the top-left, until Disappear.
 */
using UnityEngine;

namespace DialogueBox
{
	/// <summary>
	/// A small message window, shown until Disappear.
	/// </summary>
	public class Dialogue
	{
		GameObject window;
		
		public void Message(string text, int width, int height, bool centre)
		{
			Disappear();
			window = new GameObject("Dialogue");
			MessageWindow mw = window.AddComponent<MessageWindow>();
			mw.text = text;
			// With width 300 on a screen 1024 wide, x is (1024 - 300) / 2 = 362, and integer
			// division drops any half pixel.
			mw.rect = centre ? new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height) : new Rect(0, 0, width, height);
		}
		
		public void Disappear()
		{
			Object.Destroy(window);
		}
	}
	
	public class MessageWindow : MonoBehaviour
	{
		public string text;
		public Rect rect;
		
		void OnGUI()
		{
			GUI.Window(97, rect, Show, string.Empty);
		}
		
		void Show(int windowID)
		{
			GUILayout.Label(text);
		}
	}
}
