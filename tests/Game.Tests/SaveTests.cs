/*
 * Exercises UserData's save and load against files in the persistent data folder: the layout of a
 * saved file, recovery from its backup, reading an older version-12 file written by hand, and
 * merging a downloaded cloud copy through UserManagerCloud. Each test resets the data folder and
 * UserData first.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The save file (J23), the cloud merge (J24) and downloaded level files (J25), through the
/// game's own classes.
/// </summary>
public class SaveTests
{
	public SaveTests()
	{
		EngineLoop.Reset(Directory.CreateTempSubdirectory("game-test").FullName);
		UserData.Instance.Reset();
	}

	static string DataFile(string name)
	{
		return Path.Combine(Application.persistentDataPath, name);
	}

	[Fact]
	public void SaveWritesBothFilesWithVersionAndChecksumAndACorruptMainFileFallsBackToTheBackup()
	{
		UserData.Instance.SetLevelScore(false, 3, 4200);
		UserData.Instance.Save(true);

		byte[] bytes = File.ReadAllBytes(DataFile(UserData.LOCAL_SAVE_FILE));
		Assert.Equal(bytes, File.ReadAllBytes(DataFile(UserData.LOCAL_SAVE_FILE_BACKUP)));
		// The saved file holds the version, 13, as an int at offset 0, followed at offset 4 by a
		// CRC-32 computed over every byte from offset 8 on.
		Assert.Equal(13, BitConverter.ToInt32(bytes, 0));
		Assert.Equal(BitConverter.ToUInt32(bytes, 4), new Crc32().ComputeChecksum(bytes, 8));

		// Flipping one byte past the header breaks the checksum. Loading the main file then
		// returns false and leaves the score at 0, while the untouched backup still loads.
		bytes[20] ^= 0xFF;
		File.WriteAllBytes(DataFile(UserData.LOCAL_SAVE_FILE), bytes);
		Assert.False(UserData.Instance.Load(UserData.LOCAL_SAVE_FILE));
		Assert.Equal(0, UserData.Instance.GetLevelScore(false, 3));
		Assert.True(UserData.Instance.Load(UserData.LOCAL_SAVE_FILE_BACKUP));
		Assert.Equal(4200, UserData.Instance.GetLevelScore(false, 3));
	}

	[Fact]
	public void VersionTwelveFileLoadsAndAMissingFileStartsAFreshProfile()
	{
		using(BinaryWriter w = new BinaryWriter(File.Create(DataFile("old.dat"))))
		{
			// The older layout is written field by field in read order. Level 4 gets score 900 and
			// 2 stars, and after the reload the fields that follow must give 3 lives and music
			// turned off.
			w.Write(12);
			w.Write(5);
			w.Write(UserData.MAX_LEVELS);
			for(int i = 0; i < UserData.MAX_LEVELS; i++)
			{
				w.Write(i == 4 ? 900 : 0);
				w.Write(i == 4 ? 2 : 0);
				w.Write(0);
			}
			w.Write(UserData.MAX_FGM_LEVELS);
			for(int i = 0; i < UserData.MAX_FGM_LEVELS + 8; i++)
			{
				w.Write(0);
			}
			w.Write(1);
			w.Write(0);
			w.Write(0L);
			w.Write(3);
			w.Write(DateTime.Now.Ticks);
			// One bool for each reward, plus one more, ends the file.
			for(int i = 0; i < RewardManager.Instance.Rewards.Length + 1; i++)
			{
				w.Write(false);
			}
		}

		Assert.True(UserData.Instance.Load("old.dat"));
		Assert.Equal(900, UserData.Instance.GetLevelScore(false, 4));
		Assert.Equal(2, UserData.Instance.GetLevelStars(4));
		Assert.Equal(3, UserData.Instance.GetLives());
		Assert.False(Singleton<AudioManager>.Instance.MusicEnabled);

		// A missing file returns false and resets to a fresh profile with maxLives lives, which
		// wipes the score loaded just before.
		Assert.False(UserData.Instance.Load("missing.dat"));
		Assert.Equal(0, UserData.Instance.GetLevelScore(false, 4));
		Assert.Equal((int)GlobalVars.maxLives, UserData.Instance.GetLives());
	}

	[Fact]
	public void CloudIsNeverSignedInAndADownloadedSaveMergesTheBestOfEachLevel()
	{
		UserCloudUploadedDelegateEventArgs saved = null;
		UserCloudDownloadDelegateEventArgs downloaded = null;
		// A single MoveNext is enough for both callbacks to run, and both report failure.
		SkyDriveUtility.SaveInCloud(args => saved = args).MoveNext();
		SkyDriveUtility.DownloadFromCloud(args => downloaded = args).MoveNext();
		Assert.False(saved.Result);
		Assert.False(downloaded.Result);

		UserData.Instance.SetLevelScore(false, 1, 500);
		UserData.Instance.SetLevelStars(2, 3);
		UserData.Instance.SaveToDisk();
		// Renaming the saved file to the cloud file name makes it the downloaded copy that
		// MergeSaves reads.
		File.Move(DataFile(UserData.LOCAL_SAVE_FILE), DataFile(UserManagerCloud.FILE_NAME_CLOUD));
		UserData.Instance.Reset();
		UserData.Instance.SetLevelScore(false, 1, 300);
		UserData.Instance.SetLevelScore(false, 2, 800);

		// The merge keeps the best of each level: 500 beats 300 for level 1, level 2 keeps its
		// 800, and the 3 stars come from the cloud copy. The cloud file is then deleted and the
		// result saved, so reloading gives 500 again.
		Singleton<UserManagerCloud>.Instance.MergeSaves(false);

		Assert.Equal(500, UserData.Instance.GetLevelScore(false, 1));
		Assert.Equal(800, UserData.Instance.GetLevelScore(false, 2));
		Assert.Equal(3, UserData.Instance.GetLevelStars(2));
		Assert.False(File.Exists(DataFile(UserManagerCloud.FILE_NAME_CLOUD)));
		Assert.True(UserData.Instance.Load(UserData.LOCAL_SAVE_FILE));
		Assert.Equal(500, UserData.Instance.GetLevelScore(false, 1));
	}
}
