/*
 * Holds a figure's settings and its current and original control-point poses, using the same
 * fields as Figure.
 */
using UnityEngine;

public class Clipboard_Figure : MonoBehaviour
{
	public int CurrentTexture =0;
	public bool Gravity = true;
	public string CharacterName = string.Empty;
	public Color CharColor = Color.white;
	public Vector3[] CPPos = new Vector3[5];
	public Quaternion[] CPRot = new Quaternion[5];
	public Vector3[] OCPPos = new Vector3[5];
	public Quaternion[] OCPRot = new Quaternion[5];
}
