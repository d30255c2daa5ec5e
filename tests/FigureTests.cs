/*
 * Every test starts from one figure placed at (2, 0, 3) through Toolset.Place, followed by two
 * frames; this selects the figure's handles and opens its settings panel. Part returns the first
 * descendant of that figure with the given name. Panel edits go in as Host answers, while the
 * undo, pose and handle tests call UndoClass and Figure directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FigureTests : Scene
{
	GameObject fig;

	public FigureTests()
	{
		fig = Toolset.Place(Program.FigurePrefab, new Vector3(2, 0, 3), false);
		Frames(2);
	}

	Transform Part(string name)
	{
		return fig.GetComponentsInChildren<Transform>().First(t => t.name == name);
	}

	[Fact]
	public void PlacedFigureOpensItsPanel()
	{
		Assert.Equal("Figure_Prefab", fig.name);
		Assert.Equal(new Vector3(2, 0, 3), fig.transform.position);
		// The six selections are the figure's handles, all direct children of the figure. Picking
		// only the Body is not a pick of those handles, so the panel shuts.
		Assert.Equal(6, Toolset.Selections.Count);
		Assert.All(Toolset.Selections, s => Assert.Same(fig.transform, s.transform.parent));
		Assert.Contains(Host.Controls, c => c.Text == "Figure Settings");
		//a pick that is not only this figure's handles closes the panel
		Toolset.Select(new[] { Part("Body").gameObject });
		Frames();
		Assert.DoesNotContain(Host.Controls, c => c.Text == "Figure Settings");
	}

	[Fact]
	public void PanelEditsReachTheBody()
	{
		Transform body = Part("Body");
		//while a file dialog holds the mouse the panel takes no input
		FGUI.LOCKMOUSE = true;
		Host.Answer("toggle", false);
		Frames();
		// While LOCKMOUSE is set, the toggle answer is ignored and gravity stays on. Once it is
		// cleared, the same answer turns gravity off for the body only; the head controller keeps
		// its gravity.
		Assert.True(body.rigidbody.useGravity);
		FGUI.LOCKMOUSE = false;
		Host.Answer("toggle", false);
		Frames();
		Assert.False(body.rigidbody.useGravity);
		Assert.True(Part("ControllerHead").rigidbody.useGravity);
		Host.Answer("NameTextfield", "Ann");
		Frames();
		Host.Answer("NameTextfield", "Ann!");
		Frames();
		// Ann! does not replace Ann: the label keeps the text without the exclamation mark.
		Assert.Equal("Ann", Part("Text").GetComponent<TextMesh>().text);
		Host.Answer("ListDropButtonT");
		Frames();
		Host.Answer("Suit");
		Frames();
		Assert.Same(Program.FigurePrefab.GetComponent<Figure>().Textures[1], body.renderer.sharedMaterial.GetTexture("_MainTex"));
		//the tint box, then the green slider and OK in the picker
		Host.Answer(string.Empty, null, 1);
		Frames(2);
		Host.Answer("horizontalslider", 0.5f, 1);
		Host.Answer("OK");
		Frames();
		// Starting from white, setting green to 0.5 gives (1, 0.5, 1), which reaches both the
		// body's material and CharColor.
		Assert.Equal(new Color(1, 0.5f, 1), body.renderer.sharedMaterial.color);
		Assert.Equal(new Color(1, 0.5f, 1), fig.GetComponent<Figure>().CharColor);
	}

	[Fact]
	public void UndoAndRedoThroughUndoClass()
	{
		Host.Answer("NameTextfield", "Ann");
		Frames();
		Host.Answer("toggle", false);
		Frames();
		// Undo takes the latest step first, so gravity is undone before the name. Undoing the name
		// also hides the FigureName label.
		UndoClass.Undo();
		Assert.True(Part("Body").rigidbody.useGravity);
		UndoClass.Undo();
		Assert.Equal(string.Empty, fig.GetComponent<Figure>().CharacterName);
		Assert.False(Part("FigureName").gameObject.activeSelf);
		UndoClass.Redo();
		Assert.Equal("Ann", Part("Text").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void UndoSkipsFiguresOfAClosedProject()
	{
		FileIO.ProjectSilentCreate("Old", Root, false);
		Frames();
		Figure old = fig.GetComponent<Figure>();
		fig.transform.parent = FileIO.ProjectGO.transform;
		Host.Answer("NameTextfield", "Ann");
		Frames();
		FileIO.ProjectSilentCreate("New", Root, false);
		Frames();
		fig = Toolset.Place(Program.FigurePrefab, Vector3.zero, false);
		Frames(2);
		Host.Answer("toggle", false);
		Frames();
		UndoClass.Undo();
		Assert.True(Part("Body").rigidbody.useGravity);
		//the new figure's other steps, then nothing: the old figure's steps went with it
		for (int i = 0; i < UndoClass.UndoLength; i++)
		{
			// UndoLength is read again on every pass, so the loop bound follows any change that
			// undoing makes to it.
			UndoClass.Undo();
		}
		Assert.Equal("Ann", old.CharacterName);
	}

	[Fact]
	public void PoseRecordedAndRestored()
	{
		Figure f = fig.GetComponent<Figure>();
		Transform hand = Part("ControllerLeftHand");
		Vector3 start = hand.localPosition;
		hand.localPosition = new Vector3(-1, 2, 0.5f);
		f.RecordPrefabPositions();
		// RecordPrefabPositions stores the moved pose. RestoreOriginalPositions brings back the
		// starting pose, and RestoreLastPositions brings back the recorded one.
		f.RestoreOriginalPositions();
		Assert.Equal(start, hand.localPosition);
		f.RestoreLastPositions();
		Assert.Equal(new Vector3(-1, 2, 0.5f), hand.localPosition);
		//a copy starts in the recorded pose
		GameObject copy = (GameObject)Object.Instantiate(fig);
		Frames();
		Assert.Equal(new Vector3(-1, 2, 0.5f), copy.GetComponentsInChildren<Transform>().First(t => t.name == "ControllerLeftHand").localPosition);
	}

	[Fact]
	public void HandlesHiddenAndShown()
	{
		Figure f = fig.GetComponent<Figure>();
		f.ToggleFigureGizmos();
		// Hiding acts on the handles only; the body's renderer stays on.
		Assert.All(Toolset.Selections, h => Assert.False(h.renderer.enabled));
		Assert.True(Part("Body").renderer.enabled);
		f.ToggleFigureGizmos();
		Assert.All(Toolset.Selections, h => Assert.True(h.renderer.enabled));
	}

	[Fact]
	public void LabelFacesTheCamera()
	{
		Camera.main.transform.position = new Vector3(-5, 4, -10);
		Host.Answer("NameTextfield", "Ann");
		Frames(2);
		Transform label = Part("FigureName");
		Vector3 toCamera = (Camera.main.transform.position - label.position).normalized;
		// The label's forward axis must point from the label toward the camera, within Vector3's
		// tolerance.
		Assert.Equal(toCamera, label.rotation * Vector3.forward);
	}
}
