using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
			Assert.True(Play.Until(() => Application.loadedLevelName == "Welcome"));
			Assert.True(File.Exists(Path.Combine(icons, "1.png")));
			Assert.Equal(1, ConfigDao.getIntValue("resource_version"));

			Directory.Delete(icons, true);
			Play.Do("scene GameLanucher");
			Assert.True(Play.Until(() => Application.loadedLevelName == "Welcome"));
			Assert.False(Directory.Exists(icons));

			Play.Server.GameVersion = 2;
			Play.Do("scene GameLanucher");
			Assert.True(Play.Until(() => GameObject.Find("Anchor/Title") != null));
			Assert.Equal("版本升级", GameObject.Find("Anchor/Title").GetComponent<UILabel>().text);
			Assert.Equal("GameLanucher", Application.loadedLevelName);
		} finally {
			Play.Server.ResourceVersion = 0;
			Play.Server.GameVersion = 1;
		}
	}

	[Fact]
	public void DownloaderNeedsTheWantedFilesThatDifferFromTheLocalList()
	{
		Play.Fresh();
		string hash = LocalVersion.Parse(Play.Server.VersionList()).files["icons/1.png"].hash;
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "version.txt"), "icons/1.png icons 68 " + hash + "\nicons/2.png icons 68 00\n");
		Exception error = null;
		bool ready = false;
		ResmgrNative.Instance.BeginInit("http://127.0.0.1:" + Play.Server.HotfixPort + "/hotfix/", e => { error = e; ready = true; }, new List<string> { "icons" }, 1, true);
		Assert.True(Play.Until(() => { ResmgrNative.Instance.Update(); return ready; }));
		Assert.Null(error);
		Assert.Equal(new[] { "icons/2.png", "icons/3.png" }, ResmgrNative.Instance.GetNeedDownloadRes(new List<string> { "icons" }).Select(r => r.path).OrderBy(p => p));
		Assert.Empty(ResmgrNative.Instance.GetNeedDownloadRes(new List<string> { "sounds" }));
	}
}
