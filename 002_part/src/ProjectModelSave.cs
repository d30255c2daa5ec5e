using UnityEngine;

public class ProjectModelSave
{
	public static void WriteMesh(Mesh mesh, string file) { }
	public static void WriteTexture(Texture2D texture, string file) { }
}
