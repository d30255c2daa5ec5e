using System.IO;
using UnityEngine;

/// <summary>
/// Loads an image on its first frame, then removes its object. The load's callback gets
/// this object in FileIO.LastLoaded and reaches the texture through Image (the object goes at
/// the end of that frame).
/// </summary>
public class Image_Load : MonoBehaviour
{
	public Texture2D Image;
	string ImgPath;
	int LibIndex = -1;
	
	public void Load_Image(string path)
	{
		ImgPath = path;
	}
	
	public void Load_ImageasLib(string path, int index)
	{
		ImgPath = path;
		LibIndex = index;
	}
	
	//the image named after its file, or null if it can't be read
	public static Texture2D Read(string path)
	{
		Texture2D t = new Texture2D(2, 2, TextureFormat.ARGB32, FileIO.Mipmapping);
		t.name = Path.GetFileNameWithoutExtension(path);
		return File.Exists(path) && t.LoadImage(File.ReadAllBytes(path)) ? t : null;
	}
	
	void Start()
	{
		Image = Read(ImgPath);
		if (LibIndex >= 0)
		{
			FileIO.LibElements[LibIndex].Thumbnail = Image;
		}
		else
		{
			if (Image != null && FileIO.isProject)
			{
				FileIO.SaveTextureToProject(Image, false, true);
			}
			FileIO.LastLoaded = new GameObject[] { gameObject };
			FileIO.Loaded(Image != null);
		}
		Destroy(gameObject);
	}
}
