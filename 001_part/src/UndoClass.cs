using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene-wide undo and redo: each step names the component that holds it, which undoes or redoes
/// its own newest step.
/// </summary>
public class UndoClass
{
	public static int UndoLength = 20;
	static List<MonoBehaviour> undosteps = new List<MonoBehaviour>();
	static List<MonoBehaviour> redosteps = new List<MonoBehaviour>();
	
	public static void UndoRegister(MonoBehaviour owner)
	{
		redosteps.Clear();
		undosteps.Add(owner);
		if(undosteps.Count > UndoLength)
		{
			undosteps.RemoveAt(0);
		}
	}
	
	public static void Undo()
	{
		if(undosteps.Count > 0)
		{
			MonoBehaviour owner = undosteps[undosteps.Count - 1];
			undosteps.RemoveAt(undosteps.Count - 1);
			redosteps.Add(owner);
			owner.SendMessage("Undo", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public static void Redo()
	{
		if(redosteps.Count > 0)
		{
			MonoBehaviour owner = redosteps[redosteps.Count - 1];
			redosteps.RemoveAt(redosteps.Count - 1);
			undosteps.Add(owner);
			owner.SendMessage("Redo", SendMessageOptions.DontRequireReceiver);
		}
	}
}
