using UnityEngine;

public class Image_Load : MonoBehaviour
{
	public void Load_Image(string path) { }
	public void Load_ImageasLib(string path, int index) { }
}
