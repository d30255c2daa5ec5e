using UnityEngine;

public class OBJ : MonoBehaviour
{
	public string objPath;
	public bool MakeCollider;
	public bool SaveToProject;
}
