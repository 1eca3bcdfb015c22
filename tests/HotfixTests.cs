/*
 * Runs the launcher three times against the test server. With resource version 1 it downloads the
 * icons and records the version. With the version unchanged it downloads nothing. With a raised
 * game version it stops in the launcher on its upgrade title. The finally block restores both
 * server versions for later tests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class HotfixTests
{
	[Fact]
	public void LauncherUpdatesOnlyForNewerResourcesAndStopsOnANewGameVersion()
	{
		Play.Fresh();
		Play.Server.ResourceVersion = 1;
		string icons = Path.Combine(Application.persistentDataPath, "icons");
		try {
			Play.Do("scene GameLanucher");
			Assert.True(Play.Until(() => Engine.LoadedLevelName == "Welcome"));
			Assert.True(File.Exists(Path.Combine(icons, "1.png")));
			Assert.Equal(1, ConfigDao.getIntValue("resource_version"));

			// With the icons deleted, a second download would recreate the folder, so its absence
			// shows the same version fetched nothing.
			Directory.Delete(icons, true);
			Play.Do("scene GameLanucher");
			Assert.True(Play.Until(() => Engine.LoadedLevelName == "Welcome"));
			Assert.False(Directory.Exists(icons));

			Play.Server.GameVersion = 2;
			Play.Do("scene GameLanucher");
			Assert.True(Play.Until(() => GameObject.Find("Anchor/Title") != null));
			Assert.Equal("版本升级", GameObject.Find("Anchor/Title").GetComponent<UILabel>().text);
			Assert.Equal("GameLanucher", Engine.LoadedLevelName);
		} finally {
			Play.Server.ResourceVersion = 0;
			Play.Server.GameVersion = 1;
		}
	}
}
