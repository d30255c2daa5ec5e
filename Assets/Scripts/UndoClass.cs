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
		Step(undosteps, redosteps, "Undo");
	}
	
	public static void Redo()
	{
		Step(redosteps, undosteps, "Redo");
	}
	
	//drops the steps of destroyed components, then moves the newest step across and hands it back to its component
	static void Step(List<MonoBehaviour> from, List<MonoBehaviour> to, string method)
	{
		from.RemoveAll(owner => owner == null);
		if(from.Count > 0)
		{
			MonoBehaviour owner = from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			to.Add(owner);
			owner.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		}
	}
}
