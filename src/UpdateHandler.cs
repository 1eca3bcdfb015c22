using System;

/// <summary>Puts each downloaded hot-fix file where the game reads it.</summary>
public class UpdateHandler
{
	public static void FileHandler(LocalVersion.ResInfo info, Exception err)
	{
		throw new NotImplementedException();
	}
}
