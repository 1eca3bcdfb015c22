using UnityEngine;
using Xunit;

public class EngineSmokeTests
{
	[Fact]
	public void FindMakesMissingChildren()
	{
		GameObject go = new GameObject("root");
		Assert.Equal("b", go.transform.Find("a/b").name);
	}
}
