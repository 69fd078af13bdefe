/*
 * Keeps the application's settings and a list of saved library files, builds the folder and file
 * paths the program reads and writes, and sends opt-in feedback to a remote Service.
 * LoadApplicationSetting or ReLoadApplicationSetting must run before any member that reads
 * setting, since those dereference it. LoadLibrary rebuilds the data manager's songs, playable
 * objects and playlists from the resource list that LoadDataPaths reads. AddSongInformation,
 * AddPlayableObject and SavePlayLists write files and register them through AddResource. The list
 * and the settings reach disk only through SaveDataPaths and SaveApplicationSetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Charamin.Movie;
using System.Security.Cryptography;
using Charamin.Store;
using MotionStudio.FeedBack;
using System.Management;
using Lanrovia.Common;
using Lanrovia.Common.Song;
using Lanrovia.Common.DataManager;
using Lanrovia.Common.UI;
using Lanrovia.SongLoader;
using System.Windows.Forms;
using OMP;

namespace MotionStudio
{
	public static class LanroviaApplicationUtil
	{
		/// <summary>
		/// In-memory registry of saved library files, each tagged with its type; LoadDataPaths
		/// appends to it, AddResource adds without duplicates, and SaveDataPaths writes back only
		/// entries whose files still exist.
		/// </summary>
		private static List<DataResourcePath> dataResourcePaths = new List<DataResourcePath>();

		/// <summary>
		/// Null until LoadApplicationSetting or ReLoadApplicationSetting runs; every member that
		/// reads setting throws before then.
		/// </summary>
		private static LanroviaApplicationSetting setting;

		private static SendSystemInfohandler systemInfoHandler;

		public static string AnalyzedMusicSaveFolder
		{
			get
			{
				return Path.Combine(setting.PlayerSetting.CharaminDataFolder, "MusicData");
			}
		}

		public static string ApplicationDataDirectory
		{
			get
			{
				// The Resource.BetaSign suffix is appended straight onto the folder name, with no
				// separator.
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CharaminOMP" + Resource.BetaSign);
			}
		}

		public static LanroviaApplicationSetting ApplicationSetting
		{
			get
			{
				return setting;
			}
		}

		public static string ApplicationSettingFileName
		{
			get
			{
				return Path.Combine(ApplicationDataDirectory, "setting.ini");
			}
		}

		public static string CharacterContentsDataFolder
		{
			get
			{
				// Each get creates both levels if they are missing. The base here is
				// OMPTab.PlayerSetting.ModelFolder, whereas the download, motion and stage folders
				// below use ApplicationSetting.PlayerSetting.ModelFolder.
				string path = Path.Combine(ModelFileCasheFolder, DownloadFolderName);
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				path = Path.Combine(path, "character");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				return path;
			}
		}

		public static string CharacterLoadSettingSaveFile
		{
			get
			{
				return Path.Combine(ModelFileCasheFolder, "charload.ini");
			}
		}

		public static string DataResourceFileName
		{
			get
			{
				return Path.Combine(AnalyzedMusicSaveFolder, "resourcePaths.ini");
			}
		}

		public static List<DataResourcePath> DataResourcePaths
		{
			get
			{
				return dataResourcePaths;
			}
		}

		public static string[] DefaultBones
		{
			get
			{
				// A new array is built on each get, so a caller may change its copy without
				// affecting later callers.
				return new string[]
				{
					"Hips",
					"Chest",
					"Chest2",
					"Neck",
					"Head",
					"LeftCollar",
					"LeftShoulder",
					"LeftElbow",
					"LeftWrist",
					"RightCollar",
					"RightShoulder",
					"RightElbow",
					"RightWrist",
					"LeftHip",
					"LeftKnee",
					"LeftAnkle",
					"RightHip",
					"RightKnee",
					"RightAnkle"
				};
			}
		}

		public static string DefaultDanceMotionDirectory
		{
			get
			{
				// Built by concatenation with a backslash, relative to the executable's folder.
				return Application.StartupPath + "\\motions";
			}
		}

		public static string DefaultDataSaveFolder
		{
			get
			{
				return Path.Combine(setting.PlayerSetting.CharaminDataFolder, "default_data");
			}
		}

		public static string DefaultLoadModel
		{
			get
			{
				return Path.Combine(DefaultModelDirectory, DefaultLoadModelFileName);
			}
		}

		public static string DefaultLoadModelFileName
		{
			get
			{
				return "maikonomi_l.mcha";
			}
		}

		public static string DefaultModelDirectory
		{
			get
			{
				return Application.StartupPath + "\\models";
			}
		}

		public static string DefaultStageDirectory
		{
			get
			{
				return Application.StartupPath + "\\stage";
			}
		}

		public static string DownloadContentsDataFolder
		{
			get
			{
				string path = Path.Combine(ApplicationSetting.PlayerSetting.ModelFolder, DownloadFolderName);
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				path = Path.Combine(path, "dl");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				return path;
			}
		}

		public static string DownloadFolderName
		{
			get
			{
				return "download";
			}
		}

		public static string ModelFileCasheFolder
		{
			get
			{
				return OMP.OMPTab.PlayerSetting.ModelFolder;
			}
		}

		public static string MotionPackContentsDataFolder
		{
			get
			{
				string path = Path.Combine(ApplicationSetting.PlayerSetting.ModelFolder, DownloadFolderName);
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				path = Path.Combine(path, "motion");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				return path;
			}
		}

		public static string MotionPackLoadSettingSaveFile
		{
			get
			{
				return Path.Combine(ModelFileCasheFolder, "motionpacks.ini");
			}
		}

		public static string MotionSettingFilePath
		{
			get
			{
				// Prefers the copy in ApplicationDataDirectory; otherwise it returns the
				// startup-folder path whether or not that file exists.
				return File.Exists(Path.Combine(ApplicationDataDirectory, "motionSetting.ini")) ? Path.Combine(ApplicationDataDirectory, "motionSetting.ini") : Path.Combine(Application.StartupPath, "motionSetting.ini");
			}
		}

		public static string PluginCacheSaveFolder
		{
			get
			{
				return Path.Combine(setting.PlayerSetting.CharaminDataFolder, "PluginCache");
			}
		}

		public static string PluginFolder
		{
			get
			{
				return Path.Combine(Application.StartupPath, "plugins");
			}
		}

		public static string SkinDirectory
		{
			get
			{
				return Path.Combine(Application.StartupPath, "skins");
			}
		}

		public static string StageContentsDataFolder
		{
			get
			{
				string path = Path.Combine(ApplicationSetting.PlayerSetting.ModelFolder, DownloadFolderName);
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				path = Path.Combine(path, "stage");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				return path;
			}
		}

		public static string StageLoadModelSettingFile
		{
			get
			{
				return Path.Combine(ModelFileCasheFolder, "stageload.ini");
			}
		}

		public static string TuneSettingFolder
		{
			get
			{
				return Path.Combine(setting.PlayerSetting.CharaminDataFolder, "Tune");
			}
		}

		public static string VersionString
		{
			get
			{
				return Application.ProductVersion + Resource.BetaSign;
			}
		}

		public static bool AddPlayableObject(LanroviaPlayableObject mpo)
		{
			LanroviaDataManager manager = LanroviaDataManager.GetManager();
			// Rejects an object the manager already holds, as judged by Contains; nothing is
			// written in that case.
			if (manager.PlayableObjectList.Contains(mpo))
			{
				return false;
			}
			if (!Directory.Exists(AnalyzedMusicSaveFolder))
			{
				Directory.CreateDirectory(AnalyzedMusicSaveFolder);
			}
			// The name is the MD5 of mpo.ToString(), giving
			// "<AnalyzedMusicSaveFolder>\<hash>.mpo"; objects with equal strings overwrite the
			// same file.
			string fileName = AnalyzedMusicSaveFolder + "\\" + GetMD5String(mpo.ToString()) + ".mpo";
			using (StreamWriter output = new StreamWriter(fileName))
			{
				mpo.SaveToFile(output);
			}
			// The file is written before it is registered, so a failed write throws before the
			// resource list or manager changes.
			AddResource(DataResourceType.PlayableObject, fileName);
			mpo.SavedFileName = fileName;
			manager.AddPlayableObject(mpo);
			return true;
		}

		public static void AddResource(DataResourceType type, string path)
		{
			// Paths are matched with Equals, so two spellings of one file count as different
			// entries.
			if (!IsResourceContainFilePath(path))
			{
				dataResourcePaths.Add(new DataResourcePath(type, path));
			}
		}

		public static bool AddSongInformation(SongInformation si)
		{
			LanroviaDataManager manager = LanroviaDataManager.GetManager();
			if (manager.SongInformationList.Contains(si))
			{
				return false;
			}
			if (!Directory.Exists(AnalyzedMusicSaveFolder))
			{
				Directory.CreateDirectory(AnalyzedMusicSaveFolder);
			}
			// SavedFileName is set before SaveMMAX runs. For example, "C:\m\song.mp3" becomes
			// "song_<MD5 of the full path>.mmax", so same-named songs from different folders get
			// separate files.
			string fileName = si.SavedFileName = AnalyzedMusicSaveFolder + "\\" + Path.GetFileNameWithoutExtension(si.MusicFileName) + "_" + GetMD5String(si.MusicFileName) + ".mmax";
			SongLoaderFromFile.SaveMMAX(si);
			AddResource(DataResourceType.SongInformation, fileName);
			manager.AddSongInformation(si);
			return true;
		}

		public static void CheckAndSendPlayHistory()
		{
			// Sends only above 30 queued entries; exactly 30 waits for the next check.
			if (LanroviaDataManager.GetManager().PlayHistoryCount > 30)
			{
				SendPlayHistory();
			}
		}

		public static string GetCertificateFilePath(string appVersion)
		{
			// For example, "1.2.3" gives "Certificate_1_2_3.ini".
			return Path.Combine(ApplicationDataDirectory, $"Certificate_{appVersion.Replace(".", "_")}.ini");
		}

		public static string GetMD5String(string str)
		{
			return Api.GetMD5String(str);
		}

		public static string GetMD5String(byte[] data)
		{
			return Api.GetMD5String(data);
		}

		public static bool IsResourceContainFilePath(string filePath)
		{
			bool result = false;
			// Linear scan, stopping at the first match.
			foreach (DataResourcePath dataResourcePath in dataResourcePaths)
			{
				if (dataResourcePath.DataPath.Equals(filePath))
				{
					result = true;
					break;
				}
			}
			return result;
		}

		public static void LoadApplicationSetting()
		{
			// Keeps any existing setting object and loads the file on top of it, so values the
			// file lacks keep their current ones; ReLoadApplicationSetting starts from a fresh
			// object instead.
			if (setting == null)
			{
				setting = new LanroviaApplicationSetting();
			}
			if (File.Exists(ApplicationSettingFileName))
			{
				using (StreamReader streamReader = new StreamReader(ApplicationSettingFileName))
				{
					setting.LoadSetting(streamReader);
				}
			}
		}

		/// <summary>
		/// Restores the saved library (each analysis the resource list names, then each playable
		/// object with its analysis, then the playlists, selecting CurrentPlayListName's) and keeps
		/// every song loaded from now on: its analysis and playable object are saved and listed.
		/// </summary>
		public static void LoadLibrary()
		{
			LanroviaDataManager manager = LanroviaDataManager.GetManager();
			// Installed first, so every song loaded later is saved as an analysis file and a
			// playable object and listed as resources.
			manager.SongLoadedHandler = si =>
			{
				AddSongInformation(si);
				LanroviaPlayableObject mpo = new LanroviaPlayableObject(si);
				AddPlayableObject(mpo);
				return mpo;
			};
			Dictionary<string, SongInformation> songs = new Dictionary<string, SongInformation>();
			// A copy of the list LoadDataPaths returns, so these loops iterate a snapshot even if
			// the live list grows through AddResource meanwhile.
			List<DataResourcePath> paths = new List<DataResourcePath>(LoadDataPaths());
			foreach (DataResourcePath path in paths)
			{
				// The three passes must run in this order: playable objects need the songs
				// dictionary filled here, and playlists need the manager's PlayableObjectList
				// filled by the second pass.
				if (path.DataType != DataResourceType.SongInformation || !File.Exists(path.DataPath)) continue;
				try
				{
					SongInformation si = new SongInformation();
					using (FileStream fs = new FileStream(path.DataPath, FileMode.Open, FileAccess.Read))
					{
						// The beats' spectra stay in the file until the song is danced.
						SongLoaderFromFile.LoadMMAX(si, fs, true);
					}
					si.SavedFileName = path.DataPath;
					manager.AddSongInformation(si);
					// Keyed by the exact path string, which the playable-object pass must match
					// exactly.
					songs[path.DataPath] = si;
				}
				catch (Exception ex)
				{
					// A file that fails to load is logged and skipped, and the remaining files
					// still load.
					LanroviaErrorManager.WriteError(path.DataPath, ex);
				}
			}
			foreach (DataResourcePath path in paths)
			{
				if (path.DataType != DataResourceType.PlayableObject || !File.Exists(path.DataPath)) continue;
				SongInformation si;
				string songFile = LanroviaPlayableObject.ReadSongInformationFileName(path.DataPath);
				// A playable object whose analysis file is unnamed, missing or failed to load is
				// skipped, though its resource entry stays in the list.
				if (songFile != null && songs.TryGetValue(songFile, out si))
				{
					LanroviaPlayableObject mpo = new LanroviaPlayableObject(si);
					mpo.SavedFileName = path.DataPath;
					manager.AddPlayableObject(mpo);
				}
			}
			foreach (DataResourcePath path in paths)
			{
				if (path.DataType != DataResourceType.PlayList || !File.Exists(path.DataPath)) continue;
				LanroviaPlayList playList = LanroviaPlayList.LoadFromFile(path.DataPath, manager.PlayableObjectList);
				// A playlist file that fails to load is skipped.
				if (playList == null) continue;
				manager.AddPlayList(playList);
				// If several playlists share the saved name, the last one loaded becomes current.
				if (playList.ListName == setting.CurrentPlayListName) manager.CurrentPlayList = playList;
			}
		}

		public static List<DataResourcePath> LoadDataPaths()
		{
			// Appends to the shared list itself rather than a copy, and without AddResource's
			// duplicate check, so each call adds the file's entries again.
			List<DataResourcePath> result = dataResourcePaths;
			if (File.Exists(DataResourceFileName))
			{
				using (StreamReader streamReader = new StreamReader(DataResourceFileName))
				{
					try
					{
						// A line that fails to parse ends reading; entries read before it are
						// kept.
						while (streamReader.Peek() > -1)
						{
							result.Add(new DataResourcePath(streamReader.ReadLine()));
						}
					}
					catch (Exception ex)
					{
						LanroviaErrorManager.WriteError("", ex);
					}
				}
			}
			return result;
		}

		public static bool LoadMovieEncoderSetting(ICharaminMovieWriter encoder)
		{
			if (encoder == null)
			{
				return false;
			}
			// Each encoder has its own file named after encoder.Name.
			string fileName = Path.Combine(ApplicationDataDirectory, encoder.Name + ".ini");
			if (File.Exists(fileName))
			{
				using (StreamReader streamReader = new StreamReader(fileName))
				{
					while (streamReader.Peek() > -1)
					{
						string line = streamReader.ReadLine();
						// Each line is applied separately, so a bad line shows a dialog and the
						// rest still load; the method returns true whenever the file exists.
						try
						{
							Api.LoadSettingParams(encoder.SettingObject, line);
						}
						catch (Exception ex)
						{
							LanroviaErrorManager.ShowErrorDialog(line, ex);
						}
					}
				}
				return true;
			}
			return false;
		}

		public static void ReLoadApplicationSetting()
		{
			setting = new LanroviaApplicationSetting();
			if (File.Exists(ApplicationSettingFileName))
			{
				using (StreamReader streamReader = new StreamReader(ApplicationSettingFileName))
				{
					setting.LoadSetting(streamReader);
				}
			}
		}

		public static void SaveApplicationSetting()
		{
			try
			{
				// Does nothing if the folder already exists.
				Directory.CreateDirectory(ApplicationDataDirectory);
				using (StreamWriter output = new StreamWriter(ApplicationSettingFileName))
				{
					setting.SaveSetting(output);
				}
			}
			catch (Exception ex)
			{
				LanroviaErrorManager.WriteError("", ex);
			}
		}

		public static void SaveDataPaths()
		{
			try
			{
				// The list is written under AnalyzedMusicSaveFolder, so that is the folder made.
				Directory.CreateDirectory(Path.GetDirectoryName(DataResourceFileName));
				using (StreamWriter streamWriter = new StreamWriter(DataResourceFileName))
				{
					foreach (DataResourcePath dataResourcePath in dataResourcePaths)
					{
						// Entries whose files are gone are left out of the file but stay in the
						// in-memory list.
						if (File.Exists(dataResourcePath.DataPath))
						{
							try
							{
								streamWriter.WriteLine(dataResourcePath.ToString());
							}
							catch (Exception ex)
							{
								LanroviaErrorManager.WriteError("", ex);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				LanroviaErrorManager.WriteError("SaveDataPaths", ex);
			}
		}

		/// <summary>
		/// Writes each playlist to its own file, listed as a PlayList resource, in place of the
		/// files written before (so a deleted or renamed playlist leaves none), and keeps the
		/// selected one's name in the settings.
		/// </summary>
		public static void SavePlayLists()
		{
			LanroviaDataManager manager = LanroviaDataManager.GetManager();
			// FindAll returns a separate list, so removing entries from dataResourcePaths inside
			// this loop is allowed.
			foreach (DataResourcePath path in dataResourcePaths.FindAll(p => p.DataType == DataResourceType.PlayList))
			{
				File.Delete(path.DataPath);
				dataResourcePaths.Remove(path);
			}
			Directory.CreateDirectory(AnalyzedMusicSaveFolder);
			foreach (LanroviaPlayList playList in manager.PlayLists)
			{
				// Named by the MD5 of ListName, so two playlists with the same name write the same
				// file, and the second is not listed again.
				string result = AnalyzedMusicSaveFolder + "\\" + GetMD5String(playList.ListName) + ".mpl";
				using (StreamWriter output = new StreamWriter(result))
				{
					playList.SaveToFile(output);
				}
				AddResource(DataResourceType.PlayList, result);
			}
			// Stored as an empty string when nothing is selected. This and the resource list
			// changes reach disk only through SaveApplicationSetting and SaveDataPaths.
			setting.CurrentPlayListName = manager.CurrentPlayList != null ? manager.CurrentPlayList.ListName : "";
		}

		public static void SaveMovieEncoderSetting(ICharaminMovieWriter encoder)
		{
			if (encoder == null)
			{
				return;
			}
			string fileName = Path.Combine(ApplicationDataDirectory, encoder.Name + ".ini");
			// append false truncates the file first, so a failed save can leave it partial.
			using (StreamWriter output = new StreamWriter(fileName, append: false))
			{
				try
				{
					Api.SaveSettingParams(encoder.SettingObject, output);
				}
				catch (Exception ex)
				{
					LanroviaErrorManager.ShowErrorDialog(encoder.Name + LanroviaUIResourceManager.GetText("の設定保存に失敗しました。"), ex);
				}
			}
		}

		public static void SendError(string message, string trace, MessageBoxIcon icon, Exception ex)
		{
			// Sends only errors shown with the Hand icon, and only when error feedback is on.
			if (icon != MessageBoxIcon.Hand || !setting.IsFeedBackError)
			{
				return;
			}
			try
			{
				Service service = new Service();
				// When an exception is given, its message and stack trace are used and trace is
				// ignored.
				string errorLog = (ex == null) ? message + "\r\n" + trace : message + "\r\n" + ex.Message + "\r\n" + ex.StackTrace;
				service.AddError(setting.ClientID, VersionString, errorLog);
			}
			catch
			{
			}
		}

		public static void SendMusics()
		{
			if (!setting.IsFeedBackMusic)
			{
				return;
			}
			try
			{
				Service service = new Service();
				List<MusicInfo> list = new List<MusicInfo>();
				SongInformation[] addedSongInformationList = LanroviaDataManager.GetManager().AddedSongInformationList;
				foreach (SongInformation songInformation in addedSongInformationList)
				{
					if (songInformation != null)
					{
						MusicInfo musicInfo = new MusicInfo();
						musicInfo.clientId = setting.ClientID;
						musicInfo.version = VersionString;
						musicInfo.title = songInformation.SongName;
						musicInfo.artist = songInformation.Artist;
						// Truncated to int; for example, 215.4567 gives 215456.
						musicInfo.duration = (int)(songInformation.Duration * 1000.0);
						list.Add(musicInfo);
					}
				}
				service.AddMusicList(list.ToArray());
			}
			catch
			{
			}
		}

		public static void SendPlayHistory()
		{
			if (!setting.IsFeedBackHistory)
			{
				return;
			}
			try
			{
				LanroviaDataManager manager = LanroviaDataManager.GetManager();
				List<PlayInformation> list = new List<PlayInformation>();
				// Copying and clearing under one lock means no entry added by code taking the same
				// lock falls between the copy and the clear.
				lock (manager.PlayHistoryList)
				{
					foreach (PlayHistory playHistory in manager.PlayHistoryList)
					{
						PlayInformation item = new PlayInformation
						{
							ModelName = playHistory.ContentsName,
							PlaySpan = playHistory.PlayDuration / 1000,
							Category = playHistory.ContentsCategory.ToString()
						};
						list.Add(item);
					}
					// History is cleared before sending, so entries from a failed send are lost
					// rather than retried.
					manager.ClearPlayHistory();
				}
				if (list.Count > 0)
				{
					// Same text as VersionString.
					new Service().AddPlayModelAsync(setting.ClientID, Application.ProductVersion + Resource.BetaSign, list.ToArray());
				}
			}
			catch (Exception ex)
			{
				LanroviaErrorManager.WriteError("Fail to SendPlayHistory", ex);
			}
		}

		public static void SendSystemInfo()
		{
			if (!setting.IsFeedBackSysytemInfo)
			{
				return;
			}
			try
			{
				// The work runs asynchronously via BeginInvoke, and EndInvoke is never called, so
				// the catch below covers only starting it.
				new SendSystemInfohandler(delegate
				{
					Service service = new Service();
					SystemInfo systemInfo = new SystemInfo();
					systemInfo.clientId = setting.ClientID;
					systemInfo.version = VersionString;
					ManagementClass processorClass = new ManagementClass("Win32_Processor");
					foreach (ManagementObject instance in processorClass.GetInstances())
					{
						// Only the first processor is read; for example, 3600 gives "3.60GHz".
						float clockGHz = float.Parse(instance["MaxClockSpeed"].ToString());
						clockGHz /= 1000f;
						systemInfo.cpu = $"{instance["Name"]} {clockGHz.ToString("0.00")}GHz";
						break;
					}
					ManagementClass operatingSystemClass = new ManagementClass("Win32_OperatingSystem");
					foreach (ManagementObject operatingSystem in operatingSystemClass.GetInstances())
					{
						// With several instances, the last one's value is kept.
						systemInfo.memory = (int)float.Parse(operatingSystem["TotalVisibleMemorySize"].ToString());
					}
					systemInfo.gpu1 = "";
					systemInfo.gpu2 = "";
					ManagementObjectCollection instances = new ManagementClass("Win32_VideoController").GetInstances();
					// Keeps at most the first two video controllers, in gpu1 and then gpu2; both
					// stay empty when there are none.
					int gpuCount = 0;
					foreach (ManagementObject videoController in instances)
					{
						string name = $"{videoController["Name"]}";
						switch (gpuCount)
						{
						case 0:
							systemInfo.gpu1 = name;
							break;
						case 1:
							systemInfo.gpu2 = name;
							break;
						}
						gpuCount++;
						if (gpuCount == 2)
						{
							break;
						}
					}
					// A second Win32_OperatingSystem query supplies the OS caption and language
					// code; these objects are disposed after use.
					ManagementClass languageClass = new ManagementClass("Win32_OperatingSystem");
					ManagementObjectCollection languageInstances = languageClass.GetInstances();
					foreach (ManagementObject item in languageInstances)
					{
						systemInfo.os = item["Caption"].ToString();
						systemInfo.language = item["OSLanguage"].ToString();
						item.Dispose();
					}
					languageInstances.Dispose();
					languageClass.Dispose();
					systemInfo.others = "";
					service.AddSystemInfoAsync(systemInfo);
				}).BeginInvoke(null, null);
			}
			catch
			{
			}
		}
	}
}
