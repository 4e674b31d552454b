using UnityEngine;
using System.IO;
using System;
using System.Linq;

public class BackupManager
{
	public static string MAIN_SAVE_FILE_PREFIX = "GameSave";
	public static string WORLD_REWARDS_FILE_NAME = "worldRewards.es3";
	private static readonly string BACKUP_FOLDER_PREFIX = "Backup_"; // Prefix for backup folders
	private static readonly int MAX_BACKUP_FOLDERS = 3; // Keep only 3 backup folders

	// Clears the ES3 cache for the next save file
	public static void ClearCache()
	{
		if (ES3.FileExists(new ES3Settings(ES3.Location.Cache)))
		{
			ES3.DeleteFile(new ES3Settings(ES3.Location.Cache));
		}
	}

	// Creates a backup of all .es3 files in the persistentDataPath, only if they are not corrupted
	public static void CreateBackup()
	{
		string persistentPath = Application.persistentDataPath;
		// Only top-level files match, so copies already inside Backup_ subfolders are never backed
		// up again.
		string[] es3Files = Directory.GetFiles(persistentPath, "*.es3");

		if (es3Files.Length == 0)
		{
			Debug.Log("No .es3 files found to back up.");
			return; // Exit early if there are no .es3 files
		}

		// Generate a unique timestamp-based subfolder name
		string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
		// The name has one-second resolution, so two backups in the same second share a folder and
		// the later copies overwrite the earlier ones.
		string backupFolder = Path.Combine(persistentPath, BACKUP_FOLDER_PREFIX + timestamp);

		// Create backup folder if it doesn't exist
		Directory.CreateDirectory(backupFolder);

		// Track if any files were backed up
		bool filesBackedUp = false;

	// Loop through all .es3 files
	foreach (var filePath in es3Files)
	{
		try
		{
			// A file ES3 cannot read throws here; the catch below logs it and moves on to the next
			// file.
			var keys = ES3.GetKeys(filePath);

			// Step 1: Check if the file is empty (has no game data)
			if (keys == null || keys.Length == 0)
			{
				Debug.LogWarning($"Skipping backup: No keys found in {filePath} (may be corrupted or empty).");
				continue; // Skip this file
			}

			// File is valid, proceed with backup
			string originalFileName = Path.GetFileName(filePath); // Get original filename
			string backupPath = Path.Combine(backupFolder, originalFileName); // Preserve filename
			File.Copy(filePath, backupPath, true); // Copy as-is (no modification)
			filesBackedUp = true;
		}
		catch (Exception ex)
		{
			Debug.LogWarning($"Skipping backup: Failed to read {filePath} - {ex.Message}");
		}
	}
		// Only log success if at least one file was backed up
		if (filesBackedUp)
		{
			Debug.Log("Backup created at " + backupFolder);
		}
		else
		{
			// Remove the empty backup folder if nothing was backed up
			Directory.Delete(backupFolder, true);
			Debug.LogWarning("No valid .es3 files found. Backup not created.");
		}

		// Cleanup old backups (keep only the latest 3 folders)
		var backupFolders = Directory.GetDirectories(persistentPath, BACKUP_FOLDER_PREFIX + "*")
			.Select(path => new DirectoryInfo(path))
			.OrderByDescending(dir => dir.CreationTime)
			.ToList();

		// Folders are sorted newest first, so indices from MAX_BACKUP_FOLDERS up are the oldest.
		// With 5 folders, indices 3 and 4 are deleted.
		if (backupFolders.Count > MAX_BACKUP_FOLDERS)
		{
			for (int i = MAX_BACKUP_FOLDERS; i < backupFolders.Count; i++)
			{
				try
				{
					Directory.Delete(backupFolders[i].FullName, true);
					Debug.Log("Deleted old backup folder: " + backupFolders[i].FullName);
				}
				catch (Exception ex)
				{
					Debug.LogError("Failed to delete backup folder " + backupFolders[i].FullName + ": " + ex.Message);
				}
			}
		}
	}
}
