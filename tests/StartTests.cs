using Xunit;

public class StartTests
{
	[Fact]
	public void HostLoadsASceneAndShowsIt()
	{
		Play.Fresh();
		Play.Do("scene ZooKeeper", "wait 0.1");
		Assert.NotNull(Play.Find("UI Root/Log"));
	}
}
