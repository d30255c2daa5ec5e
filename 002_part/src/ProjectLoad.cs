using UnityEngine;

public class ProjectLoad : MonoBehaviour
{
	public string PrjPath;
}
