using System.IO;
using Updater.DORNEVIO;
using System;

namespace Updater
{
	public static class FileDb
	{
		private static string fileName = "global.db";

		private static string filePath = "";

		private static HashObject cache = null;

		public static string FilePath
		{
			get
			{
				if (string.IsNullOrEmpty(filePath))
				{
					filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
				}
				return filePath;
			}
		}

		/// <summary>
		/// The parsed file is cached after the first read. A missing file is not cached, so later
		/// calls check the disk again.
		/// </summary>
		private static HashObject Load()
		{
			if (cache != null)
			{
				return cache;
			}
			if (File.Exists(FilePath))
			{
				cache = JsonStl.ToHashObject(File.ReadAllText(FilePath));
				return cache;
			}
			return null;
		}

		/// <summary>
		/// Returns an empty string for a missing file, a missing key, or any read or parse error.
		/// </summary>
		public static string Get(string key)
		{
			try
			{
				HashObject hashObject = Load();
				if (hashObject != null && hashObject.ContainsKey(key))
				{
					return hashObject[key].ToString();
				}
				return "";
			}
			catch (Exception)
			{
				return "";
			}
		}
	}
}
