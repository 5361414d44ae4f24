using System;
using System.Diagnostics;
using System.IO;
using Updater.DORNEVIO;

namespace Updater
{
	public static class Server
	{
		private static string host = "http://updates.example/";

		/// <summary>
		/// Version fills remoteVersion and packageUrl together on the first successful query. A
		/// failed query leaves both empty, so the next access retries.
		/// </summary>
		private static string remoteVersion = "";

		private static string packageUrl = "";

		public static string LocalVersion
		{
			get
			{
				try
				{
					FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GearMaster.exe"));
					return $"{versionInfo.FileMajorPart}.{versionInfo.FileMinorPart}.{versionInfo.FileBuildPart}.{versionInfo.FilePrivatePart}";
				}
				catch
				{
				}
				// Any failure reading the local file version surfaces as this exception. Main
				// reports it as a failed server query.
				throw new Exception("Read local version failed");
			}
		}

		/// <summary>
		/// A "host" entry in global.db overrides the built-in host. An empty or missing entry keeps
		/// the default.
		/// </summary>
		public static void LoadLocalHost()
		{
			string localHost = FileDb.Get("host");
			if (!string.IsNullOrEmpty(localHost))
			{
				host = localHost;
			}
		}

		public static string Version
		{
			get
			{
				if (string.IsNullOrEmpty(remoteVersion))
				{
					string url = host + "GE9d81a31a3a0d1fb0ea0abc816de00e46/uku48GA4XQ.tc7zOq0";
					HashObject hashObject = null;
					try
					{
						hashObject = HttpJson.Get(url);
					}
					catch
					{
					}
					if (hashObject != null && hashObject.ContainsKey("version"))
					{
						remoteVersion = hashObject.GetStringValue("version");
						packageUrl = hashObject.GetStringValue("package");
					}
				}
				return remoteVersion;
			}
		}

		public static bool IsUpgrade
		{
			get
			{
				if (string.IsNullOrEmpty(Version))
				{
					return false;
				}
				return !Version.Equals(LocalVersion);
			}
		}

		public static string UpgradeUrl
		{
			get
			{
				if (IsUpgrade && !string.IsNullOrEmpty(packageUrl))
				{
					return packageUrl;
				}
				return "";
			}
		}
	}
}
