using System;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;

using System.Net;
using DownloadEvents;

namespace Downloader
{
/// <summary>
/// Downloads one file into TempFolder and unpacks it into the app directory with 7z, then deletes
/// it. Every outcome is reported through Progress.
/// </summary>
class FileDownloader
{
#region Members

	public DownloadStatus downloadState;
	public string downloadUrl;
	public long bytesReceived;
	public long totalBytes;
	FileStream fileStream;
	public string tempFileName;
	public event ProgressHandler Progress;

	public string TempFolder
	{
		get
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "upgrades");
			if (!File.Exists(folder))
			{
				try
				{
					Directory.CreateDirectory(folder);
				}
				catch
				{
				}
			}
			return folder;
		}
	}

	public string AppDirectory
	{
		get
		{
			return AppDomain.CurrentDomain.BaseDirectory;
		}
	}

	public FileDownloader(string url)
	{
		tempFileName = DateTime.Now.ToString("yyyyMMddhhmmsss") + ".exe";
		downloadUrl = url;
	}

	public void StartDownload()
	{
		Download();
	}

	public void Abort()
	{
		downloadState = DownloadStatus.Aborted;
		if (Progress != null)
		{
			Progress(this, DownloadProgressArgs.CreateError("Cancelled by user, Abort now."));
		}
	}

	public void Download()
	{
		downloadState = DownloadStatus.Running;
		if (string.IsNullOrEmpty(downloadUrl))
		{
			if (Progress != null)
			{
				Progress(this, DownloadProgressArgs.CreateError("Url is empty. Couldn't start downloading."));
			}
			return;
		}
		if (Progress != null)
		{
			Progress(this, DownloadProgressArgs.CreateProgress(0));
		}
		HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(downloadUrl));
		httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
		httpWebRequest.MaximumAutomaticRedirections = 4;
		// Only a resumed download, with both counters already set, asks for a byte range. A fresh
		// download fetches the whole file.
		if (bytesReceived != 0L && totalBytes != 0L)
		{
			httpWebRequest.AddRange("bytes", bytesReceived, totalBytes);
		}
		HttpWebResponse response;
		try
		{
			response = (HttpWebResponse)httpWebRequest.GetResponse();
		}
		catch (WebException)
		{
			Progress?.Invoke(this, DownloadProgressArgs.CreateError("Server request failed, abort now."));
			return;
		}
		using (HttpWebResponse httpWebResponse = response)
		{
			Stream responseStream = httpWebResponse.GetResponseStream();
			if (fileStream == null)
			{
				fileStream = new FileStream(Path.Combine(TempFolder, tempFileName), FileMode.Create);
			}
			// On resume, totalBytes keeps the first response's length, because a ranged HTTP
			// response reports only the length of the remaining part.
			if (totalBytes == 0L)
			{
				totalBytes = httpWebResponse.ContentLength;
			}
			byte[] buffer = new byte[4096];
			int bytesRead = responseStream.Read(buffer, 0, buffer.Length);
			while (bytesRead > 0)
			{
				// Pausing keeps fileStream open and the counters intact, so a later Download call
				// can append to the same temp file.
				if (downloadState == DownloadStatus.Paused)
				{
					return;
				}
				if (downloadState == DownloadStatus.Aborted)
				{
					break;
				}
				fileStream.Write(buffer, 0, bytesRead);
				bytesReceived += bytesRead;
				if (Progress != null)
				{
					// The percent is rounded to an int. For example, 2048 of 8192 bytes gives 25.
					Progress(this, DownloadProgressArgs.CreateProgress(Convert.ToInt32(Convert.ToDouble(bytesReceived) / Convert.ToDouble(totalBytes) * 100.0)));
				}
				try
				{
					bytesRead = responseStream.Read(buffer, 0, buffer.Length);
				}
				catch (IOException)
				{
					if (Progress != null)
					{
						Progress(this, DownloadProgressArgs.CreateError("Server connection lost, abort now."));
					}
					fileStream.Close();
					File.Delete(Path.Combine(TempFolder, tempFileName));
					return;
				}
			}
			fileStream.Close();
			responseStream.Close();
			if (downloadState == DownloadStatus.Aborted)
			{
				File.Delete(Path.Combine(TempFolder, tempFileName));
			}
			else
			{
				// Extraction finishes before Complete is raised, so listeners only see Complete
				// once the files are in place.
				bool unpacked = RunHiddenProcess(Path.Combine(TempFolder, tempFileName), AppDirectory);
				try
				{
					File.Delete(Path.Combine(TempFolder, tempFileName));
				}
				catch
				{
				}
				Progress?.Invoke(this, unpacked ? DownloadProgressArgs.CreateComplete() : DownloadProgressArgs.CreateError("Unpacking failed, abort now."));
			}
		}
	}

	/// <summary>
	/// Returns true only when 7z.exe starts and exits with code 0. If the executable cannot be
	/// started, Win32Exception is caught and false is returned. WaitForExit blocks the calling
	/// thread until extraction ends.
	/// </summary>
	public static bool RunHiddenProcess(string zipFullPath, string outPath)
	{
		Process process = new Process();
		ProcessStartInfo processStartInfo = new ProcessStartInfo();
		processStartInfo.FileName = "7z.exe";
		processStartInfo.Arguments = "x \"" + zipFullPath + "\" -pYOUR_ARCHIVE_PASSWORD -y -o\"" + outPath + "\" *";
		processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
		process.StartInfo = processStartInfo;
		try
		{
			process.Start();
		}
		catch (Win32Exception)
		{
			return false;
		}
		process.WaitForExit();
		bool unpacked = process.ExitCode == 0;
		process.Close();
		return unpacked;
	}

	public enum DownloadStatus
	{
		Running = 0,
		Paused = 1,
		Aborted = 2
	}

	public delegate void ProgressHandler(object sender, DownloadProgressArgs e);
	#endregion
}
}
