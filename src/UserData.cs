/*
 * Holds the player's progress in one lazily created instance: per-level best score, stars and
 * attempts, a second set of level scores, powerup counts, lives with a timed refill, reward unlock
 * flags and two gift flags. It persists this data to a binary file under
 * Application.persistentDataPath. Powerup, lives, last-day and gift setters call Save at once,
 * while the level score, star and attempt setters only change memory. Load reads the main file
 * back, checks the version and a CRC-32 over everything after the 8-byte header, and falls back to
 * Reset defaults when a check fails; version 12 files take their own path. LoadSavefile reads
 * another file into a detached instance, MergeWithRemoteData folds such an instance into this one
 * by keeping the higher or unlocked value, and the save code also reads and sets AudioManager
 * settings and RewardManager unlock flags.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;

public class UserData 
{
    public const int	MAX_LEVELS = 100;
    public const int    MAX_FGM_LEVELS = 20;
	/// <summary>
	/// Written as the first int of every save; Load accepts this value, or 12 through
	/// LoadVersion12, and resets on anything else.
	/// </summary>
	private const int	SAVE_VERSION = 13;
	
	/// <summary>
	/// Both names are resolved under Application.persistentDataPath by GetFullPath; the backup name
	/// is written only when Save gets its flag as true.
	/// </summary>
	public const string	LOCAL_SAVE_FILE = "userdata.dat";
    public const string LOCAL_SAVE_FILE_BACKUP = "userdatab.dat";

    /// <summary>
    /// Reset never touches this field, so after a failed Load it keeps whatever value it held,
    /// which is 0 for a fresh instance.
    /// </summary>
    public int      lastLevelUnlocked;

	private int[]	levelScore;
	private int[]	levelStars;
    private int[]   levelAttempts;
    private int[]   fgmScore;
	/// <summary>
	/// DateTime ticks as handed to SaveLastDayPlayed; Reset stores DateTime.MinValue.Ticks.
	/// </summary>
	private long	lastDayPlayed;

	/// <summary>
	/// Version read from the last file, or SAVE_VERSION after Reset; MergeWithRemoteData refuses to
	/// merge when two instances differ here.
	/// </summary>
	public int		saveVersion;

	/// <summary>
	/// Number of level-array entries SaveLocal writes, so the arrays must be at least this long.
	/// </summary>
	public int		numLevels;
    public int      numFGMLevels;
    public int      numRewards;
    /// <summary>
    /// Snapshot of reward unlock flags; the live flags sit on RewardManager.Instance.Rewards, and
    /// SaveLocal writes from those directly.
    /// </summary>
    public bool[]   rewardUnlockStatus;

    private int[]   powerups;

	private int		currentLives;
	/// <summary>
	/// DateTime ticks at which the current refill countdown started; UpdateLives measures elapsed
	/// time from here.
	/// </summary>
	private long	lastLifeTime;
	/// <summary>
	/// Seconds counted toward the next life; this value is never saved, so UpdateLives rebuilds it
	/// from lastLifeTime.
	/// </summary>
	private int		elapsedSeconds;
	
	private bool	giftedMoves;
	private bool	giftedTime;

	private static UserData _instance = null;

	/// <summary>
	/// Reset fills every array, so no array field is null after construction.
	/// </summary>
	private UserData()
	{
		Reset();
	}

	public static UserData Instance
	{
		get 
		{
			// Created on first access with Reset defaults only; file data arrives through a
			// separate Load call. Reset reads RewardManager.Instance, so that manager must be
			// usable by the first access.
			if (_instance == null)
			{
				_instance = new UserData();
			}

			return _instance;
		}
    }
	
	public void Init()
	{
	}
	
	public void Reset()
	{
		// Restores defaults in memory only and does not save; lastLevelUnlocked is left as it is.
		saveVersion = SAVE_VERSION;

		levelScore	    = new int[MAX_LEVELS];
		levelStars	    = new int[MAX_LEVELS];
        levelAttempts   = new int[MAX_LEVELS];
        fgmScore        = new int[MAX_FGM_LEVELS];

		numLevels		= MAX_LEVELS;
        numFGMLevels    = MAX_FGM_LEVELS;

		for (int i = 0; i < MAX_LEVELS; ++i)
		{
			levelScore[i]	= 0;
			levelStars[i]	= 0;
            levelAttempts[i] = 0;
		}

        for (int i = 0; i < MAX_FGM_LEVELS; i++)
        {
            fgmScore[i] = 0;
        }

		// One count per powerup kind, indexed by the Powerup.Types values below Count.
		int powerupTypes = (int)Powerup.Types.Count;
        powerups = new int[powerupTypes];
        for (int i = 0; i < powerupTypes; i++)
        {
            powerups[i] = 0;
        }

        lastDayPlayed = DateTime.MinValue.Ticks;

		// Sized to the rewards RewardManager knows now, with all of them locked.
		numRewards = RewardManager.Instance.Rewards.Length;
		rewardUnlockStatus = new bool[numRewards];
		for (int i = 0; i < numRewards; i++)
		{
			rewardUnlockStatus[i] = false;
		}

		// Starts with full lives and the countdown clock set to the current time.
		currentLives = (int)GlobalVars.maxLives;
		lastLifeTime = DateTime.Now.Ticks;

        elapsedSeconds = 0;

		giftedMoves = false;
		giftedTime = false;
	}

    //----------------------------------------------------------
    //----------------------------------------------------------
    /// Level completion data
    //----------------------------------------------------------
    //----------------------------------------------------------
    
    public int GetLevelScore(bool fgm, int level)
    {
        // The fgm flag selects the second score array; out-of-range levels read as 0 in both
        // arrays.
        if (fgm)
        {
            return GetFGMLevelScore(level);
        }
        else
        {
            return GetNormalLevelScore(level);
        }
    }

    /// <summary>
    /// Keeps only the best score per level and does not save; an out-of-range level is ignored.
    /// </summary>
    public void SetLevelScore(bool fgm, int level, int score)
    {
        if (fgm)
        {
            SetFGMLevelScore(level, score);
        }
        else
        {
            SetNormalLevelScore(level, score);
        }
    }

    protected int GetNormalLevelScore(int level)
    {
        if (level < 0 || level >= levelScore.Length)
        {
            return 0;
        }

        return levelScore[level];
    }

    public int GetLevelAttempts(int level)
    {
        if (level < 0 || level >= levelAttempts.Length)
        {
            return 0;
        }

        return levelAttempts[level];
    }

    /// <summary>
    /// Out-of-range levels are ignored, and the count stays in memory until the next Save.
    /// </summary>
    public void IncreaseLevelAttempts(int level)
    {
        if (level < 0 || level >= levelAttempts.Length)
        {
            return;
        }

        levelAttempts[level]++;
    }

    public int GetLevelStars(int level)
    {
        if (level < 0 || level >= levelStars.Length)
        {
            return 0;
        }

        return levelStars[level];
    }

    protected void SetNormalLevelScore(int level, int score)
    {
        if (level < 0 || level >= levelScore.Length)
        {
            return;
        }

        // Only a higher score replaces the stored one, e.g. a stored 900 with a new 700 stays 900.
        if (levelScore[level] < score)
            levelScore[level] = score;
    }

    public void SetLevelStars(int level, int stars)
    {
        if (level < 0 || level >= levelStars.Length)
        {
            return;
        }

        // Stars follow the same best-only rule as scores.
        if (levelStars[level] < stars)
            levelStars[level] = stars;
    }

    protected int GetFGMLevelScore(int level)
    {
        if (level < 0 || level >= fgmScore.Length)
        {
            return 0;
        }

        return fgmScore[level];
    }

    protected void SetFGMLevelScore(int level, int score)
    {
        if (level < 0 || level >= fgmScore.Length)
        {
            return;
        }

        if (fgmScore[level] < score)
            fgmScore[level] = score;
    }

    //----------------------------------------------------------
    //----------------------------------------------------------
    /// Paths and File loading / Saving
    //----------------------------------------------------------
    //----------------------------------------------------------
	public string GetFullPath(string filename)
	{
		string path;
		
		// e.g. LOCAL_SAVE_FILE becomes persistentDataPath followed by /userdata.dat.
		path = Application.persistentDataPath + "/";
		
		return path + filename;
	}

    //----------------------------------------------------------
    //----------------------------------------------------------
    /// Powerups
    //----------------------------------------------------------
    //----------------------------------------------------------
    /// <returns>
    /// An array where users' powerups count is stored
    /// </returns>
    public int[] GetPowerups()
    {
        // Returns the stored array itself rather than a copy, so a caller's writes change the
        // counts at once and reach disk with the next Save.
        return powerups;
    }

    public void SetPowerups(int[] powerupCount)
    {
        // Copies as many entries as the input holds: a shorter array leaves the later counts
        // unchanged, and one longer than Powerup.Types.Count throws IndexOutOfRangeException
        // before Save runs.
        for (int i = 0; i < powerupCount.Length; i++)
        {
            powerups[i] = powerupCount[i];
        }

        Save(true);
    }

    public long GetLastDayPlayed()
    {
        return lastDayPlayed;
    }

    public void SaveLastDayPlayed(long lastDay)
    {
        // Stored unchanged as a tick count and saved with backup at once.
        lastDayPlayed = lastDay;

        Save(true);
    }

    //----------------------------------------------------------
    //----------------------------------------------------------
    /// Lives
    //----------------------------------------------------------
    //----------------------------------------------------------
    public int GetLives()
    {
        return currentLives;
    }

    public int GetElapsedLifesSeconds()
    {
        // Value left by the last UpdateLives or AddLives call; it is 0 after a loss, and Load does
        // not restore it.
        return elapsedSeconds;
    }

    public void SetLives(int lives)
    {
        // No range check is made, and the refill countdown restarts from now whatever the value.
        currentLives = lives;

        lastLifeTime = DateTime.Now.Ticks;

        Save(true);
    }

    public void AddLives(int lives, bool buy = false)
    {
        // Negative values are losses and zero or positive values are gains; both paths save with
        // backup and reschedule the refill notification.
        if (lives < 0)
        {
            // Checked before subtracting: dropping from full lives starts the countdown, while a
            // loss below full keeps the one already running.
            bool lifesMaxed = (currentLives == GlobalVars.maxLives);

            currentLives += lives;

            if (currentLives < 0)
            {
                // Clamped so that a loss larger than the remaining lives leaves 0.
                currentLives = 0;
            }

            if (lifesMaxed && !buy)
            {
                /// from max to max-1, start countdown
                lastLifeTime = DateTime.Now.Ticks;
            }

            // A loss clears the counted seconds even when the countdown keeps running.
            elapsedSeconds = 0;
        }
        else
        {
            // Gains are not capped at maxLives; a gain made below full restarts the countdown
            // unless buy is true, in which case the timer keeps its start.
            bool lifeToAdd = (currentLives < GlobalVars.maxLives);

            currentLives += lives;
            
            if (lifeToAdd && !buy)
            {
                /// life gained, reset countdown
                lastLifeTime = DateTime.Now.Ticks;
            }            
        }

        Save(true);

        // The old notification is cancelled by its message text before a new one is scheduled for
        // the time until lives are full; none is scheduled once lives reach maxLives.
        NotificationsSystem.CancelNotifications(Locale.GetString("LIVES_NOTIFICATION_MESSAGE"));

        if (currentLives < GlobalVars.maxLives)
        {
            // Seconds until lives are full again, e.g. 2 missing lives at 1500 s each with 300 s
            // already counted gives 2700 s.
            long secsNotify = (GlobalVars.liveReplenishTimeSeconds * (GlobalVars.maxLives - currentLives)) - elapsedSeconds;

            NotificationsSystem.ScheduleNotification(Locale.GetString("LIVES_NOTIFICATION_TITLE"), Locale.GetString("LIVES_NOTIFICATION_MESSAGE"), secsNotify);
        }
    }

    public void UpdateLives()
    {
        // At or above maxLives nothing refills, and elapsedSeconds keeps its last value.
        if (currentLives >= GlobalVars.maxLives)
        {
            /// nothing to replenish, skip
            return;
        }
        
        long now = DateTime.Now.Ticks;

        // Ticks are 100 ns units, so TotalSeconds divides by 10,000,000 and the int cast below
        // drops the fraction.
        long ticksElapsed = now - lastLifeTime;

        TimeSpan diff = new TimeSpan(ticksElapsed);

        // Example with maxLives 5, 1500 s per life, 3 lives and 3400 s elapsed: the first pass
        // leaves 1900 s, AddLives sets lastLifeTime to now, and the step back moves it 1900 s into
        // the past. The second pass leaves 400 s and 5 lives, lastLifeTime ends 400 s back and the
        // loop stops. Each pass saves the file through AddLives.
        elapsedSeconds = (int)diff.TotalSeconds;
        
        // for every replenish for time period, update lifes count
        while (currentLives < GlobalVars.maxLives && elapsedSeconds >= GlobalVars.liveReplenishTimeSeconds)
        {
            /// one life has passed, update accordingly:

            // 1. substract time for that life to the remaining elapsed seconds
            elapsedSeconds -= GlobalVars.liveReplenishTimeSeconds;

            // 2. add one life
            AddLives(1, false);

            // 3. decrease lastLifeTime by elapsed seconds that were counted as life (maybe there are still some seconds left but not enough for the next life)
            lastLifeTime -= elapsedSeconds * 10000000L;
        }

        /// ELAPSED SECONDS ARE NOT SAVED
    }

    public long GetLastLifeTime()
    {
        return lastLifeTime;
    }

    //----------------------------------------------------------
    //----------------------------------------------------------
    /// Gifted moves and time
    //----------------------------------------------------------
    //----------------------------------------------------------
    public bool GetGiftedMoves()
    {
        return giftedMoves;
    }

    public void SetGiftedMoves()
    {
        // One-way flag: only Reset sets it back to false.
        giftedMoves = true;

        Save(true);
    }

    public bool GetGiftedTime()
    {
        return giftedTime;
    }

    public void SetGiftedTime()
    {
        // Same one-way behaviour as giftedMoves.
        giftedTime = true;

        Save(true);
    }

    //----------------------------------------------------------
    //----------------------------------------------------------
    /// Save & Load
    //----------------------------------------------------------
    //----------------------------------------------------------
    public void Save(bool bSaveInCloud = true)
    {
        // The main file is always written; with the flag true, LOCAL_SAVE_FILE_BACKUP is also
        // written, built the same way.
        SaveToDisk();

        if (bSaveInCloud)
        {
            SaveLocal(LOCAL_SAVE_FILE_BACKUP);
        }
    }

    public void SaveToDisk()
    {
        // Writes the main file only, with no backup copy.
        SaveLocal(LOCAL_SAVE_FILE);
    }

    private void SaveLocal(string path)
    {
        // Layout, all little-endian: int version, uint CRC, int lastLevelUnlocked, int numLevels,
        // then numLevels triples of score, stars and attempts. After those come int numFGMLevels
        // and that many scores, one int per powerup kind, and sfx and music as 0/1 ints. Then long
        // lastDayPlayed, int lives, long lastLifeTime, int reward count, one byte per reward flag
        // and finally the two gift flags as one byte each.
        MemoryStream stream = new MemoryStream(812);
        BinaryWriter writer = new BinaryWriter(stream);
        
        uint crc = 0;

        writer.Write(SAVE_VERSION);
        writer.Write(crc);			// 4 bytes for crc so we can compute it later and not waste memory
        
        writer.Write(lastLevelUnlocked);
        
        writer.Write(numLevels);

        // The level arrays must hold at least numLevels entries, or Write throws before the file
        // is touched.
        for (int i = 0; i < numLevels; ++i)
        {
            writer.Write(levelScore[i]);
            writer.Write(levelStars[i]);
            writer.Write(levelAttempts[i]);
        }

        writer.Write(numFGMLevels);

        for (int i = 0; i < numFGMLevels; i++)
        {
            writer.Write(fgmScore[i]);
        }

        int powerupTypes = (int)Powerup.Types.Count;
        for (int i = 0; i < powerupTypes; i++)
        {
            writer.Write(powerups[i]);
        }

        // Audio settings are taken from AudioManager at save time, not from a field of this class.
        if (Singleton<AudioManager>.Instance.SfxEnabled)
        {
            writer.Write(1);
        }
        else
        {
            writer.Write(0);
        }

        if (Singleton<AudioManager>.Instance.MusicEnabled)
        {
            writer.Write(1);
        }
        else
        {
            writer.Write(0);
        }

        writer.Write(lastDayPlayed);

        writer.Write(currentLives);

        writer.Write(lastLifeTime);
		
		// rewardUnlockStatus is refreshed only when the reward count has changed; the flags
		// written below are read from RewardManager either way.
		if (numRewards != RewardManager.Instance.Rewards.Length)
		{
			numRewards = RewardManager.Instance.Rewards.Length;
			rewardUnlockStatus = new bool[numRewards];
			for (int i = 0; i < numRewards; i++)
			{
				rewardUnlockStatus[i] = RewardManager.Instance.Rewards[i].Unlocked;
			}
		}
		
		writer.Write(RewardManager.Instance.Rewards.Length);
		for (int i = 0; i < RewardManager.Instance.Rewards.Length; ++i)
		{
            writer.Write(RewardManager.Instance.Rewards[i].Unlocked);
		}
		
		writer.Write(giftedMoves);
		writer.Write(giftedTime);
        
        byte[] bytes = stream.ToArray();
        
        Crc32 crcGen = new Crc32();
        // The CRC covers byte 8 to the end and is patched into bytes 4 to 7 over the zero
        // placeholder, which is why the whole file is built in memory first.
        byte[] crcBytes = crcGen.ComputeChecksumBytes(bytes, 8);
        
        for (int i = 0; i < 4; ++i)
        {                
            bytes[i + 4] = crcBytes[i];
        }   

        writer.Close();
        stream.Close();
        
        // Replaces any existing file of that name.
        File.WriteAllBytes(GetFullPath(path), bytes);
    }

    /// <summary>
    /// Returns true after reading a current-version file that passes the CRC and reward checks, or
    /// after any version 12 file; each rejection shown here calls Reset first and returns false.
    /// </summary>
    public bool Load(string saveFileName = LOCAL_SAVE_FILE)
    {
		Debug.LogWarning("UserData.Load(" + saveFileName + ")");

        string fullPath = GetFullPath(saveFileName);
        
        if (!File.Exists(fullPath))
        {
            // A missing file is not an error: defaults are set and false is returned.
            Reset();
            return false;
        }

        Stream stream = File.OpenRead(fullPath);
        BinaryReader reader = new BinaryReader(stream);

        long length = stream.Length;

        if (length < sizeof(int))
        {
            Debug.LogError("Not enough bytes to read version");
            reader.Close();
            stream.Close();

            Reset();

            return false;
        }

        saveVersion = reader.ReadInt32();

        if (saveVersion != SAVE_VERSION)
        {
            Debug.LogWarning("save version mismatch: " + saveVersion.ToString() + ", expected " + SAVE_VERSION.ToString());

			// LoadVersion12 reads on from just past the version, with no CRC field in between.
			if (saveVersion == 12)
			{
				return LoadVersion12(stream, reader);
			}
			else
			{
		        reader.Close();
		        stream.Close();
		        
		        Reset();
	            
		        return false;
	        }
        }

        if (length < (sizeof(int) + sizeof(uint)))
        {
            Debug.LogError("Not enough bytes to read crc");
            reader.Close();
            stream.Close();

            Reset();

            return false;
        }

        uint recordedCrc = reader.ReadUInt32();
        
        // The buffer spans the whole file, but the reader is already at byte 8, so Read fills from
        // index 8 and the first 8 bytes stay zero; both the CRC and the parse below start at that
        // offset.
        byte[] bytes = new byte[length];
        
        reader.Read(bytes, sizeof(int) + sizeof(uint), (int)(length - (sizeof(int) + sizeof(uint))));            
        
        Crc32 crc = new Crc32();
        uint computedCrc = crc.ComputeChecksum(bytes, sizeof(int) + sizeof(uint));

        if (recordedCrc != computedCrc)
        {
            Debug.LogError("CRC failed");
            reader.Close();
            stream.Close();

            Reset();

            return false;
        }
        
        // Fields are parsed in the exact order SaveLocal writes them, and index advances by each
        // field's size.
        int index = sizeof(int);		// skip version
        index += sizeof(uint);
        
        lastLevelUnlocked = BitConverter.ToInt32(bytes, index);
        index += sizeof(int);

        numLevels = BitConverter.ToInt32(bytes, index);
        index += sizeof(int);

        levelScore = new int[numLevels];
        levelStars = new int[numLevels];

        for (int i = 0; i < numLevels; ++i)
        {
            levelScore[i] = BitConverter.ToInt32(bytes, index);
            index += sizeof(int);

            levelStars[i] = BitConverter.ToInt32(bytes, index);
            index += sizeof(int);

            levelAttempts[i] = BitConverter.ToInt32(bytes, index);
            index += sizeof(int);
        }

        numFGMLevels = BitConverter.ToInt32(bytes, index);
        index += sizeof(int);

        fgmScore = new int[numFGMLevels];

        for (int i = 0; i < MAX_FGM_LEVELS; i++)
        {
            fgmScore[i] = BitConverter.ToInt32(bytes, index);
            index += sizeof(int);
        }

        int powerupTypes = (int)Powerup.Types.Count;
        powerups = new int[powerupTypes];

        for (int i = 0; i < powerupTypes; i++)
        {
            powerups[i] = BitConverter.ToInt32(bytes, index);
            index += sizeof(int);
        }

        int sfxEnabled = BitConverter.ToInt32(bytes, index);
        index += sizeof(int);
        // Any nonzero value counts as on; Load pushes the audio settings straight into
        // AudioManager.
        Singleton<AudioManager>.Instance.SfxEnabled = sfxEnabled == 0 ? false : true;

        int musicEnabled = BitConverter.ToInt32(bytes, index);
        index += sizeof(int);
        Singleton<AudioManager>.Instance.MusicEnabled = musicEnabled == 0 ? false : true;

        lastDayPlayed = BitConverter.ToInt64(bytes, index);
        index += sizeof(long);

        currentLives = BitConverter.ToInt32(bytes, index);
        index += sizeof(int);

        lastLifeTime = BitConverter.ToInt64(bytes, index);
        index += sizeof(long);
		
		numRewards = BitConverter.ToInt32(bytes, index);
		index += sizeof(int);
		
		// A file with more rewards than the code knows is rejected, while one with fewer is
		// accepted and the extra rewards are locked, e.g. 10 saved and 12 known leaves rewards 10
		// and 11 locked.
		if (numRewards > RewardManager.Instance.Rewards.Length)
		{
			Debug.LogWarning("Aborting... reward count mismatch: count in saveFile:" + numRewards + ", expected in code: " + RewardManager.Instance.Rewards.Length);
            reader.Close();
            stream.Close();
            
            Reset();

			return false;
		}
		
		for (int i = 0; i < RewardManager.Instance.Rewards.Length; ++i)
		{
			if (i < numRewards)
			{
                rewardUnlockStatus[i] = BitConverter.ToBoolean(bytes, index);
                // Each flag is one byte, matching BinaryWriter's bool encoding.
                index += sizeof(bool);

				RewardManager.Instance.Rewards[i].Unlocked = rewardUnlockStatus[i];
			}
			else
			{
				RewardManager.Instance.Rewards[i].Unlocked = false;
			}
		}
		
		// The count now matches RewardManager, so the next SaveLocal keeps rewardUnlockStatus as
		// it is.
		numRewards = RewardManager.Instance.Rewards.Length;
			
		giftedMoves = BitConverter.ToBoolean(bytes, index);
		index += sizeof(bool);
		
		giftedTime = BitConverter.ToBoolean(bytes, index);
		
		reader.Close();
        stream.Close();

        return true;
    }

    /// <summary>
    /// Reads another save file into a new instance detached from Instance, without changing
    /// AudioManager or RewardManager. A missing, other-version, bad-CRC or reward-mismatch file
    /// yields a Reset instance rather than null, and there is no version 12 path.
    /// </summary>
    public static UserData LoadSavefile(string saveFileName)
    {
        Debug.LogWarning("[UserData.LoadSaveFile] " + saveFileName);

        UserData uData = new UserData();

        // The constructor has already run Reset, so this call leaves the same defaults.
        uData.Reset();

        string fullPath = uData.GetFullPath(saveFileName);

        if (!File.Exists(fullPath))
        {
            Debug.LogWarning("[UserData.LoadSaveFile] path not found, resetting secondary user data (" + fullPath + ")");
            uData.Reset();
            return uData;
        }

        Stream stream = File.OpenRead(fullPath);
        BinaryReader reader = new BinaryReader(stream);

        uData.saveVersion = reader.ReadInt32();

        if (uData.saveVersion != SAVE_VERSION)
        {
            Debug.LogWarning("save version mismatch: " + uData.saveVersion.ToString() + ", expected " + SAVE_VERSION.ToString());

            reader.Close();
            stream.Close();

            uData.Reset();

            return uData;
        }

        uint crc = reader.ReadUInt32();

        // The checksum covers the file from byte 8, as Save writes it.
        if (crc != new Crc32().ComputeChecksum(File.ReadAllBytes(fullPath), sizeof(int) + sizeof(uint)))
        {
            Debug.LogWarning("[UserData.LoadSaveFile] CRC failed, resetting secondary user data");
            reader.Close();
            stream.Close();

            uData.Reset();

            return uData;
        }

        // From here the reader walks the fields in SaveLocal order instead of going through a byte
        // buffer.
        uData.lastLevelUnlocked = reader.ReadInt32();

        uData.numLevels = reader.ReadInt32();

        uData.levelScore = new int[uData.numLevels];
        uData.levelStars = new int[uData.numLevels];

        for (int i = 0; i < uData.numLevels; ++i)
        {
            uData.levelScore[i] = reader.ReadInt32();

            uData.levelStars[i] = reader.ReadInt32();

            uData.levelAttempts[i] = reader.ReadInt32();
        }

        uData.numFGMLevels = reader.ReadInt32();

        uData.fgmScore = new int[uData.numFGMLevels];

        for (int i = 0; i < uData.numFGMLevels; i++)
        {
            uData.fgmScore[i] = reader.ReadInt32();
        }

        int powerupTypes = (int)Powerup.Types.Count;
        uData.powerups = new int[powerupTypes];

        for (int i = 0; i < powerupTypes; i++)
        {
            uData.powerups[i] = reader.ReadInt32();
        }

        // Both audio values are read only to move past them and are then discarded.
        int sfxEnabled = reader.ReadInt32();

        int musicEnabled = reader.ReadInt32();

        uData.lastDayPlayed = reader.ReadInt64();

        uData.currentLives = reader.ReadInt32();

        uData.lastLifeTime = reader.ReadInt64();

        uData.numRewards = reader.ReadInt32();

        if (uData.numRewards > RewardManager.Instance.Rewards.Length)
        {
            Debug.LogWarning("Aborting... reward count mismatch: count in saveFile:" + uData.numRewards + ", expected in code: " + RewardManager.Instance.Rewards.Length);
            reader.Close();
            stream.Close();

            uData.Reset();

            return uData;
        }

        // Sized by the file's reward count, which MergeWithRemoteData relies on when it reads this
        // array.
        uData.rewardUnlockStatus = new bool[uData.numRewards];
        for (int i = 0; i < uData.numRewards; i++)
        {
            uData.rewardUnlockStatus[i] = reader.ReadBoolean();
        }
        
        uData.giftedMoves = reader.ReadBoolean();
        uData.giftedTime = reader.ReadBoolean();

        reader.Close();
        stream.Close();

        return uData;
    }

    /// <summary>
    /// Merge remote data into local data
    /// 
    /// Merge each level's best score, stars and attempts into highest
    /// Merge unlocked level and unlocked state of rewards into highest
    /// </summary>
    /// <param name="remoteData"></param>
    public void MergeWithRemoteData(UserData remoteData)
    {
        Debug.LogWarning("[UserData.MergeWithRemoteData] enter");

        // A version mismatch leaves local data untouched, and so does a remote reward count above
        // what RewardManager knows.
        if (saveVersion != remoteData.saveVersion)
        {
            Debug.LogWarning("[UserData.MergeWithRemoteData] save version mismatch (local: " + saveVersion + ", remote: " + remoteData.saveVersion + ")");
            return;
        }

        if (remoteData.numRewards > RewardManager.Instance.Rewards.Length)
        {
            Debug.LogWarning("[UserData.MergeWithRemoteData] reward count mismatch (local: " + RewardManager.Instance.Rewards.Length + ", remote: " + remoteData.numRewards + "), aborting merge");
            return;
        }

        /// Levels
        int i = 0;

        // NUM LEVELS
        bool remoteHasMoreLevels = (remoteData.numLevels > numLevels);

        // Example: 100 local and 120 remote levels give 120 merged entries, with the higher value
        // per field for 0 to 99 and the remote values alone for 100 to 119.
        int maxLen = System.Math.Max(remoteData.numLevels, numLevels);
        int minLen = System.Math.Min(remoteData.numLevels, numLevels);

        int[] mergeScore = new int[maxLen];
        int[] mergeStars = new int[maxLen];
        int[] mergeAttempts = new int[maxLen];

        for (i = 0; i < maxLen; i++)
        {
            mergeScore[i] = 0;
            mergeStars[i] = 0;
        }

        for (i = 0; i < maxLen; i++)
        {
            if (i < minLen)
            {
                mergeScore[i] = System.Math.Max(remoteData.levelScore[i], levelScore[i]);
                mergeStars[i] = System.Math.Max(remoteData.levelStars[i], levelStars[i]);
                mergeAttempts[i] = System.Math.Max(remoteData.levelAttempts[i], levelAttempts[i]);
            }
            else if (remoteHasMoreLevels)
            {
                mergeScore[i] = remoteData.levelScore[i];
                mergeStars[i] = remoteData.levelStars[i];
                mergeAttempts[i] = remoteData.levelAttempts[i];
            }
            else
            {
                mergeScore[i] = levelScore[i];
                mergeStars[i] = levelStars[i];
                mergeAttempts[i] = levelAttempts[i];
            }
        }

        // The merged arrays replace the local ones, so numLevels and the array lengths stay equal.
        numLevels = maxLen;

        levelScore = mergeScore;
        levelStars = mergeStars;
        levelAttempts = mergeAttempts;
        /// Levels

        // FGM LEVELS
        remoteHasMoreLevels = (remoteData.numFGMLevels > numFGMLevels);

        maxLen = System.Math.Max(remoteData.numFGMLevels, numFGMLevels);
        minLen = System.Math.Min(remoteData.numFGMLevels, numFGMLevels);

        int[] mergeFGMScore = new int[maxLen];

        for (i = 0; i < maxLen; i++)
        {
            mergeFGMScore[i] = 0;
        }

        for (i = 0; i < maxLen; i++)
        {
            if (i < minLen)
            {
                // The second score set follows the same rule: the higher score where both sides
                // have the level, and the longer side's values after that.
                mergeFGMScore[i] = System.Math.Max(remoteData.fgmScore[i], fgmScore[i]);
            }
            else if (remoteHasMoreLevels)
            {
                mergeFGMScore[i] = remoteData.fgmScore[i];
            }
            else
            {
                mergeFGMScore[i] = fgmScore[i];
            }
        }

        numFGMLevels = maxLen;

        fgmScore = mergeFGMScore;
        /// FGM levels

        /// LEvel unlocking
        Debug.LogWarning("[UserData.MergeWithRemoteData] LEvel unlocked : local = " + lastLevelUnlocked + ", remote = " + remoteData.lastLevelUnlocked);
        // Keeps the further progress of the two.
        lastLevelUnlocked = System.Math.Max(lastLevelUnlocked, remoteData.lastLevelUnlocked);
                
        // REWARDS
        numRewards = RewardManager.Instance.Rewards.Length;

        // Starts from the live flags on RewardManager, not from this instance's
        // rewardUnlockStatus.
        rewardUnlockStatus = new bool[numRewards];

        for (i = 0; i < numRewards; ++i)
        {
            rewardUnlockStatus[i] = RewardManager.Instance.Rewards[i].Unlocked;
        }

        if (remoteData.numRewards > RewardManager.Instance.Rewards.Length)
        {
            Debug.LogWarning("[UserData.MergeWithRemoteData] reward count mismatch, can't merge rewards, skipping!");            
        }
        else
        {
            for (i = 0; i < remoteData.numRewards; i++)
            {
                // unlock reward either locally or remote, whoever is unlocked will set global unlock
                rewardUnlockStatus[i] = (rewardUnlockStatus[i] || remoteData.rewardUnlockStatus[i]);
            }

            // Update local rewards for the next check
            for (i = 0; i < RewardManager.Instance.Rewards.Length; ++i)
            {
                // The next SaveLocal records these RewardManager flags; the merge itself calls no
                // Save.
                RewardManager.Instance.Rewards[i].Unlocked = rewardUnlockStatus[i];
            }
        }
    }

	/// <summary>
	/// Reads the version 12 layout. It holds the current fields from lastLevelUnlocked to
	/// lastLifeTime with exactly 8 powerup ints, then no reward count but one flag per known reward
	/// except index 2, and then the two gift flags. No length or CRC check runs here; reward flags
	/// go straight into RewardManager, rewardUnlockStatus is left as it was, and saveVersion keeps
	/// the 12 read by Load.
	/// </summary>
	private bool LoadVersion12(Stream stream, BinaryReader reader)
	{
		lastLevelUnlocked = reader.ReadInt32();
        
		int numLevels = reader.ReadInt32();

		levelScore = new int[numLevels];
        levelStars = new int[numLevels];

		for (int i = 0; i < numLevels; ++i)
		{
			levelScore[i] = reader.ReadInt32();
            levelStars[i] = reader.ReadInt32();
            levelAttempts[i] = reader.ReadInt32();
		}

        int numFGMLevels = reader.ReadInt32();

        fgmScore = new int[numFGMLevels];

		for (int i = 0; i < MAX_FGM_LEVELS; ++i)
		{
			fgmScore[i] = reader.ReadInt32();
		}

        int powerupTypes = 8;       // OLD 8 POWERUPS
        powerups = new int[powerupTypes];
        for (int i = 0; i < powerupTypes; i++)
        {
            powerups[i] = reader.ReadInt32();
        }

		int sfxEnabled = reader.ReadInt32();
        Singleton<AudioManager>.Instance.SfxEnabled = sfxEnabled == 0 ? false : true;
		
		int musicEnabled = reader.ReadInt32();
        Singleton<AudioManager>.Instance.MusicEnabled = musicEnabled == 0 ? false : true;
				
		lastDayPlayed = reader.ReadInt64();

		currentLives = reader.ReadInt32();
		
		lastLifeTime = reader.ReadInt64();
		
		for (int i = 0; i < RewardManager.Instance.Rewards.Length; ++i)
		{
			// one reward must reset
			if (i == 2)
			{
				// Reward index 2 takes no byte from the file and always ends locked.
				RewardManager.Instance.Rewards[i].Unlocked = false;
			}
			else
			{
				RewardManager.Instance.Rewards[i].Unlocked = reader.ReadBoolean();
			}
		}
		
		giftedMoves = reader.ReadBoolean();
		giftedTime = reader.ReadBoolean();
				
		reader.Close();
        stream.Close();

        return true;
	}
}
