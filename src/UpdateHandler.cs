using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Puts each downloaded hot-fix file where the game reads it: persistentDataPath plus the file's
/// path in the version list, so "icons/1.png" is what SpriteUtil.GetSprite("icons/1") loads before
/// Resources. A failed download is only logged; the downloader tries it again.
/// </summary>
public class UpdateHandler
{
	public static void FileHandler(LocalVersion.ResInfo info, Exception err)
	{
		if (err != null) {
			Debug.Log("Hotfix download failed: " + info.path + " " + err.Message);
			return;
		}
		string to = Path.Combine(Application.persistentDataPath, info.path);
		Directory.CreateDirectory(Path.GetDirectoryName(to));
		File.WriteAllBytes(to, info.data);
	}
}
