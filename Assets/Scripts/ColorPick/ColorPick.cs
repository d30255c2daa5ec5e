/*
 * Lets the user edit a colour, then notifies a chosen component. NewColorPicker closes any open
 * picker, stores the starting colour, target and method name, and spawns an object whose
 * PickerWindow changes MainColor with three sliders on every GUI pass; alpha is never changed. OK
 * calls CloseGui(true), which destroys that object and sends the method name to the target.
 */
using UnityEngine;

namespace ColorPick
{
	/// <summary>
	/// Colour picker window: red, green and blue sliders and OK, which sends the target's method.
	/// </summary>
	public class Colorpicker
	{
		public bool isActive = false;
		public Color MainColor = Color.white;
		MonoBehaviour target;
		string method;
		GameObject window;
		
		public void NewColorPicker(Color col, MonoBehaviour tar, string meth)
		{
			CloseGui(false);
			MainColor = col;
			target = tar;
			method = meth;
			window = new GameObject("ColorPicker");
			window.AddComponent<PickerWindow>().picker = this;
			isActive = true;
		}
		
		public void CloseGui(bool send)
		{
			if(isActive)
			{
				isActive = false;
				Object.Destroy(window);
				if(send)
				{
					// The message carries no colour, so the receiver has to read MainColor itself;
					// a target without that method is skipped silently.
					target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
	
	public class PickerWindow : MonoBehaviour
	{
		public Colorpicker picker;
		
		void OnGUI()
		{
			FGUI.SetUp();
			FGUI.Window(98, new Rect(Screen.width - 260, 40, 240, 140), Picker, "Color");
		}
		
		void Picker(int windowID)
		{
			Color c = picker.MainColor;
			c.r = GUILayout.HorizontalSlider(c.r, 0, 1);
			c.g = GUILayout.HorizontalSlider(c.g, 0, 1);
			c.b = GUILayout.HorizontalSlider(c.b, 0, 1);
			picker.MainColor = c;
			if(GUILayout.Button("OK"))
			{
				picker.CloseGui(true);
			}
		}
	}
}
