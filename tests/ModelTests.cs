/*
 * Imports OBJ and COLLADA models into a fresh project named p, then checks meshes, materials and
 * transforms right after import and again after a save and reload. Import writes a 2x2 t.png with
 * a red pixel (0, 0) beside the model and calls Load3d with a callback. After two frames it
 * returns what the callback gave, or null if the callback never ran. Reopen saves, clears Host,
 * loads p again and returns the last top-level child with the given name. MeshOf also asserts that
 * the MeshFilter and the MeshCollider share one mesh.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModelTests : Scene
{
	GameObject[] got;

	public ModelTests()
	{
		FileIO.ProjectSilentCreate("p", Root, false);
		Frames(2);
	}

	/// <summary>
	/// This is a COLLADA source element: {0} is the id, {1} the numbers and {2} the stride, meaning
	/// how many numbers make one entry (3 for points and normals, 2 for texture coordinates).
	/// </summary>
	const string Src = "<source id='{0}'><float_array>{1}</float_array><technique_common><accessor stride='{2}'/></technique_common></source>";

	//saves the project, opens it again and finds the model in it, the last one of that name
	Transform Reopen(string model)
	{
		FileIO.ProjectSave();
		Frames(2);
		Host.Clear();
		FileIO.ProjectSilentLoad("p", Root);
		Frames(2);
		return FileIO.ProjectGO.transform.Cast<Transform>().Last(t => t.name == model);
	}

	//writes the model file, with the picture t.png beside it, and imports it with a collider and a callback
	GameObject[] Import(string file, string text)
	{
		Texture2D t = new Texture2D(2, 2);
		t.SetPixel(0, 0, new Color(1, 0, 0));
		File.WriteAllBytes(Path.Combine(Root, "t.png"), t.EncodeToPNG());
		File.WriteAllText(Path.Combine(Root, file), text);
		got = null;
		FileIO.Load3d(Path.Combine(Root, file), true, true, g => got = g);
		Frames(2);
		return got;
	}

	static Mesh MeshOf(GameObject go)
	{
		Assert.Same(go.GetComponent<MeshFilter>().sharedMesh, go.GetComponent<MeshCollider>().sharedMesh);
		return go.GetComponent<MeshFilter>().sharedMesh;
	}

	[Fact]
	public void ObjGroupsMaterialsAndTexture()
	{
		File.WriteAllText(Path.Combine(Root, "m.mtl"), "newmtl red\nKd 1 0 0\nmap_Kd t.png\nnewmtl rough\nbump -bm 2 t.png\n");
		// Group b uses negative indices counted back from the last vertex read. With four
		// vertices, -4, -3 and -1 are vertices 1, 2 and 4.
		string obj = "mtllib m.mtl\nv 0 0 0\nv 20 0 0\nv 20 10 0\nv 0 10 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\nvn 0 0 1\ng a\nusemtl red\nf 1/1/1 2/2/1 3/3/1 4/4/1\ng b\nusemtl rough\nf -4 -3 -1\n";
		GameObject[] gos = Import("m.obj", obj);
		Assert.Equal(new[] { "a", "b" }, gos.Select(g => g.name));
		Mesh a = MeshOf(gos[0]), b = MeshOf(gos[1]);
		Assert.Equal(new[] { 0, 1, 2, 0, 3, 1 }, a.triangles);
		// Mesh vertex 1 is the third OBJ vertex (20, 10, 0) with x negated, and its uv (1, 1)
		// matches. The quad's triangles come out as 0,1,2 and 0,3,1.
		Assert.Equal(new Vector3(-20, 10, 0), a.vertices[1]);
		Assert.Equal(1f, a.uv[1].y);
		Assert.Equal(3, b.triangles.Length);
		Assert.Equal(a.normals[0], b.normals[0]);
		Assert.Equal(new Color(1, 0, 0), gos[0].renderer.sharedMaterial.color);
		Assert.Equal(new Color(1, 0, 0), ((Texture2D)gos[0].renderer.sharedMaterial.mainTexture).GetPixel(0, 0));
		// The -bm 2 option of the bump line is stepped over to reach t.png. The material gets the
		// Bumped Diffuse shader with _BumpMap set.
		Assert.Equal("Bumped Diffuse", gos[1].renderer.sharedMaterial.shader.name);
		Assert.NotNull(gos[1].renderer.sharedMaterial.GetTexture("_BumpMap"));
		Assert.Equal(0.6f, gos[0].transform.parent.localScale.x, 4);
		Transform back = Reopen("m");
		Assert.Equal(new[] { 6, 3 }, back.Cast<Transform>().Select(t => MeshOf(t.gameObject).triangles.Length));
		Assert.Equal(new Color(1, 0, 0), ((Texture2D)back.GetChild(0).renderer.sharedMaterial.mainTexture).GetPixel(0, 0));
		Assert.Equal(0.6f, back.localScale.x, 4);

		// With these settings the same file comes in as one object whose mesh has one submesh per
		// material, with 6 + 3 = 9 indices in all.
		FileIO.Load3dSettings(12, 0.3f, 1.8f, true);
		gos = Import("m.obj", obj);
		Assert.Single(gos);
		Mesh one = MeshOf(gos[0]);
		Assert.Equal(2, one.subMeshCount);
		Assert.Equal(9, one.triangles.Length);
		//each material keeps its own triangles through saving and reopening
		Mesh back1 = MeshOf(Reopen("m").GetChild(0).gameObject);
		Assert.Equal(new[] { one.GetTriangles(0), one.GetTriangles(1) }, new[] { back1.GetTriangles(0), back1.GetTriangles(1) });
	}
	
	//two models with the names that exporters give by default, imported without saving
	[Fact]
	public void SameNamedModelsKeepTheirOwnMeshAndColour()
	{
		foreach (string m in new[] { "one", "two" })
		{
			File.WriteAllText(Path.Combine(Root, m + ".mtl"), "newmtl Material\nKd " + (m == "one" ? "1 0 0" : "0 0 1") + "\n");
			// Both files use the group name default and the material name Material. One holds a
			// triangle, the other a quad of 6 indices, with red versus blue Kd, so any mix-up by
			// name would show in the meshes or colours.
			File.WriteAllText(Path.Combine(Root, m + ".obj"), "mtllib " + m + ".mtl\nv 0 0 0\nv 1 0 0\nv 0 1 0\nv 1 1 0\ng default\nusemtl Material\nf " + (m == "one" ? "1 2 3" : "1 2 4 3") + "\n");
			FileIO.Load3d(Path.Combine(Root, m + ".obj"));
			Frames(2);
		}
		FileIO.ProjectSave();
		Frames();
		Assert.Equal(2, AssetManager.UserMesh.Count);
		for (int i = 0; i < 2; i++)
		{
			foreach (Transform t in FileIO.ProjectGO.transform)
			{
				GameObject part = t.GetChild(0).gameObject;
				Assert.Equal(t.name == "one" ? 3 : 6, part.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
				Assert.Equal(t.name == "one" ? new Color(1, 0, 0) : new Color(0, 0, 1), part.renderer.sharedMaterial.color);
			}
			// The first pass checks the models as imported, the second after a save and reopen.
			Reopen("two");
		}
	}
	
	[Fact]
	public void TextureNamedByAnotherMachinesPathIsFoundBesideTheModel()
	{
		Texture2D blue = new Texture2D(2, 2);
		blue.SetPixel(0, 0, new Color(0, 0, 1));
		string dir = Directory.CreateDirectory(Path.Combine(Root, "crate")).FullName;
		File.WriteAllBytes(Path.Combine(dir, "t.png"), blue.EncodeToPNG());
		// map_Kd names an absolute Windows path. The loader takes the blue t.png in the model's
		// own folder, not the red t.png that Import writes into Root.
		File.WriteAllText(Path.Combine(dir, "c.mtl"), "newmtl w\nmap_Kd C:\\Users\\maker\\Desktop\\crate\\t.png\n");
		GameObject part = Import(Path.Combine("crate", "c.obj"), "mtllib c.mtl\nv 0 0 0\nv 1 0 0\nv 0 1 0\nusemtl w\nf 1 2 3\n").Single();
		//not the red t.png in the folder above
		Assert.Equal(new Color(0, 0, 1), ((Texture2D)part.renderer.sharedMaterial.mainTexture).GetPixel(0, 0));
	}

	[Fact]
	public void DaeNodeTransformAndTexturedMaterial()
	{
		string dae = "<COLLADA xmlns='http://www.collada.org/2005/11/COLLADASchema' version='1.4.1'><asset><unit meter='0.5'/><up_axis>Z_UP</up_axis></asset>"
			+ "<library_images><image id='i'><init_from>t.png</init_from></image></library_images>"
			+ "<library_effects><effect id='e'><profile_COMMON><newparam sid='s'><surface type='2D'><init_from>i</init_from></surface></newparam>"
			+ "<newparam sid='p'><sampler2D><source>s</source></sampler2D></newparam><technique sid='c'><lambert><diffuse><texture texture='p'/></diffuse></lambert></technique></profile_COMMON></effect>"
			+ "<effect id='r'><profile_COMMON><technique sid='c'><lambert><diffuse><color>1 0 0 1</color></diffuse></lambert></technique></profile_COMMON></effect></library_effects>"
			+ "<library_materials><material id='m' name='wood'><instance_effect url='#e'/></material><material id='n'><instance_effect url='#r'/></material></library_materials>"
			+ "<library_geometries><geometry id='g'><mesh>" + string.Format(Src, "P", "0 0 0 4 0 0 4 0 2 0 0 2", 3) + string.Format(Src, "T", "0 0 1 0 1 1 0 1", 2) + string.Format(Src, "N", "0 -1 0", 3)
			+ "<vertices id='V'><input semantic='POSITION' source='#P'/></vertices>"
			+ "<polylist material='A'><input semantic='VERTEX' source='#V' offset='0'/><input semantic='TEXCOORD' source='#T' offset='1'/><vcount>4</vcount><p>0 0 1 1 2 2 3 3</p></polylist>"
			+ "<triangles material='B'><input semantic='VERTEX' source='#V' offset='0'/><input semantic='NORMAL' source='#N' offset='1'/><p>0 0 1 0 3 0</p></triangles></mesh></geometry></library_geometries>"
			+ "<library_visual_scenes><visual_scene id='v'><node name='box'><translate>0 0 10</translate><rotate>0 0 1 90</rotate><instance_geometry url='#g'><bind_material><technique_common>"
			+ "<instance_material symbol='A' target='#m'/><instance_material symbol='B' target='#n'/></technique_common></bind_material></instance_geometry></node></visual_scene></library_visual_scenes></COLLADA>";
		GameObject box = Import("d.dae", dae).Single();
		Mesh m = MeshOf(box);
		Assert.Equal("box", box.name);
		Assert.Equal(new[] { 0, 1, 2, 0, 3, 1, 4, 5, 6 }, m.triangles);
		// The third point (4, 0, 2) is halved by unit 0.5 to (2, 0, 1) and turned 90 degrees about
		// z to (0, 2, 1). It is then moved by 10 * 0.5 to (0, 2, 6), and taking Z_UP to y-up with
		// the old y negated as z gives (0, 6, -2).
		Assert.Equal(new Vector3(0, 6, -2), m.vertices[1]);
		// The triangle's normal (0, -1, 0) becomes (1, 0, 0) under the rotation and ends as (-1,
		// 0, 0), with x negated as for OBJ.
		Assert.Equal(new Vector3(-1, 0, 0), m.normals[4]);
		// A material takes its name when it has one (wood) and its id otherwise (n).
		Assert.Equal(new[] { "(User) wood", "(User) n" }, box.renderer.sharedMaterials.Select(x => x.name));
		Assert.Equal(new Color(1, 0, 0), ((Texture2D)box.renderer.sharedMaterials[0].mainTexture).GetPixel(0, 0));
		Assert.Equal(new Color(1, 0, 0), box.renderer.sharedMaterials[1].color);
		// Here the unit is applied to the vertices, so the wrapper keeps scale one, unlike the
		// OBJ's 0.6.
		Assert.Equal(Vector3.one, box.transform.parent.localScale);
		Assert.Equal(m.vertices, MeshOf(Reopen("d").GetChild(0).gameObject).vertices);
	}

	[Fact]
	public void DaeNormalsStayPerpendicularUnderUnevenScale()
	{
		string dae = "<COLLADA xmlns='http://www.collada.org/2005/11/COLLADASchema'><library_geometries><geometry id='g'><mesh>" + string.Format(Src, "P", "0 0 0 1 1 0 0 0 1", 3) + string.Format(Src, "N", "1 -1 0", 3)
			+ "<vertices id='V'><input semantic='POSITION' source='#P'/></vertices><triangles><input semantic='VERTEX' source='#V' offset='0'/><input semantic='NORMAL' source='#N' offset='1'/><p>0 0 1 0 2 0</p></triangles></mesh></geometry></library_geometries>"
			+ "<library_visual_scenes><visual_scene id='v'><node name='ramp'><scale>3 1 1</scale><instance_geometry url='#g'/></node></visual_scene></library_visual_scenes></COLLADA>";
		Mesh m = MeshOf(Import("s.dae", dae).Single());
		// The triangle (0,0,0), (1,1,0), (0,0,1) faces along (1, -1, 0). After scaling x by 3 it
		// faces along (1, -3, 0), while scaling the given normal itself would give (3, -1, 0),
		// which is not along that face.
		Vector3 face = Vector3.Cross(m.vertices[1] - m.vertices[0], m.vertices[2] - m.vertices[0]).normalized;
		Assert.All(m.normals, n => Assert.Equal(Vector3.zero, Vector3.Cross(n, face)));
	}

	[Fact]
	public void MissingOrBrokenFileFails()
	{
		foreach (string f in new[] { "none.obj", "bad.obj", "bad.dae" })
		{
			got = null;
			File.WriteAllText(Path.Combine(Root, "bad.obj"), "v 1 2\nf 1 2 3\n");
			File.WriteAllText(Path.Combine(Root, "bad.dae"), "<COLLADA>");
			FileIO.Load3d(Path.Combine(Root, f), true, false, g => got = g);
			// While loading, an object named after the file already exists. Two frames later it is
			// gone and the callback has never run, whether the file is missing, has a
			// two-coordinate OBJ vertex or an unclosed COLLADA root.
			Assert.Contains(Resources.FindObjectsOfTypeAll(typeof(GameObject)), o => o.name + Path.GetExtension(f) == f);
			Frames(2);
			Assert.Null(got);
			Assert.DoesNotContain(Resources.FindObjectsOfTypeAll(typeof(GameObject)), o => o.name + Path.GetExtension(f) == f);
		}
	}
}
