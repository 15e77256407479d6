using UnityEngine;
using Xunit;

public class GuiTests
{
	[Fact]
	public void Debug1()
	{
		Game.Start();
		var m = UIMainInterface.MainInterface;
		Assert.Fail("MAIN " + m.gameObject.activeSelf + " parent " + m.transform.parent?.name + " " + m.transform.parent?.gameObject.activeInHierarchy + " " + m.name);
	}
}
