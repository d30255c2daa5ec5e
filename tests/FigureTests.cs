using System.Linq;
using UnityEngine;
using Xunit;

public class FigureTests : Scene
{
	[Fact]
	public void PlacedFigureOpensItsPanel()
	{
		GameObject fig = Toolset.Place(Program.FigurePrefab, new Vector3(2, 0, 3), false);
		Frames(2);
		Assert.Equal("Figure_Prefab", fig.name);
		Assert.Equal(new Vector3(2, 0, 3), fig.transform.position);
		Assert.Equal(6, Toolset.Selections.Count);
		Assert.All(Toolset.Selections, s => Assert.Same(fig.transform, s.transform.parent));
		Assert.Contains(Host.Controls, c => c.Text == "Figure Settings");
	}
}
