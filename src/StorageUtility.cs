/*
 * Checks for a file and deletes a file by full path through System.IO.File.
 */
using System.IO;

public static class StorageUtility
{
	public static bool FileExists(string fullPath)
	{
		return File.Exists(fullPath);
	}

	public static void FileDelete(string fullPath)
	{
		File.Delete(fullPath);
	}
}
