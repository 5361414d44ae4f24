using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using Updater;

namespace Startup
{
	internal static class Program
	{
		/// <summary>
		/// The server is queried before the elevation check, so a user with no pending update never
		/// sees an elevation prompt. Without admin rights, the program relaunches itself with the
		/// runas verb and this instance exits. If the prompt is declined, nothing runs.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			try
			{
				GrantFullControl("BUILTIN\\Users", Application.StartupPath);
			}
			catch
			{
			}
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			try
			{
				Server.LoadLocalHost();
				if (!Server.IsUpgrade)
				{
					MessageBox.Show("No applicable update package are available.");
					return;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Query server failed: " + ex.Message);
				return;
			}
			WindowsPrincipal windowsPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
			if (windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
			{
				Application.Run(new MainForm());
				return;
			}
			try
			{
				Process.Start(new ProcessStartInfo
				{
					FileName = Application.ExecutablePath,
					Arguments = "runas",
					Verb = "runas"
				});
			}
			catch (Win32Exception)
			{
			}
			Application.Exit();
		}

		/// <summary>
		/// Set replaces the rule for the folder itself. Add then attaches an inherit-only rule so
		/// child files and folders get the same rights. If either change does not apply, the method
		/// returns false and nothing is saved.
		/// </summary>
		private static bool GrantFullControl(string sid, string directory)
		{
			FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(sid, FileSystemRights.FullControl, InheritanceFlags.None, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
			DirectoryInfo directoryInfo = new DirectoryInfo(directory);
			DirectorySecurity directorySecurity = directoryInfo.GetAccessControl(AccessControlSections.Access);
			directorySecurity.ModifyAccessRule(AccessControlModification.Set, fileSystemAccessRule, out var modified);
			if (!modified)
			{
				return false;
			}
			fileSystemAccessRule = new FileSystemAccessRule(sid, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
			directorySecurity.ModifyAccessRule(AccessControlModification.Add, fileSystemAccessRule, out modified);
			if (!modified)
			{
				return false;
			}
			directoryInfo.SetAccessControl(directorySecurity);
			return true;
		}
	}
}
