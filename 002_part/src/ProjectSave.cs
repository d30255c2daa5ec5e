using UnityEngine;

public class ProjectSave : MonoBehaviour
{
	public string PrjPath;
}
