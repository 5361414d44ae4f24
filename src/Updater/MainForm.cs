using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Downloader;
using DownloadEvents;

namespace Updater
{
	public class MainForm : Form
	{
		private IContainer components;

		private ProgressBar progressBar;

		private Label percentLabel;

		public MainForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Running instances are killed first so their files can be overwritten during unpacking.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			KillRunningApp();
			StartUpgrade();
		}

		private void StartUpgrade()
		{
			FileDownloader downloader = new FileDownloader(Server.UpgradeUrl);
			downloader.Progress += OnProgress;
			// Download runs on its own thread and raises Progress there. That is why OnProgress
			// marshals through BeginInvoke.
			System.Threading.Thread thread = new System.Threading.Thread(downloader.Download);
			thread.Start();
		}

		private void OnProgress(object sender, DownloadProgressArgs e)
		{
			BeginInvoke((MethodInvoker)delegate
			{
				switch (e.State)
				{
				case 1:
					// The value is clamped because ProgressBar.Value throws outside
					// Minimum..Maximum, which is 0..100 here.
					if (e.Percent > 100)
					{
						e.Percent = 100;
					}
					if (e.Percent < 0)
					{
						e.Percent = 0;
					}
					progressBar.Value = e.Percent;
					percentLabel.Text = e.Percent + "%";
					break;
				case 2:
				{
					progressBar.Value = e.Percent;
					percentLabel.Text = "The upgrade is complete, restarting...";
					Process process = new Process();
					// Relaunches from the base directory when the executable is there, otherwise
					// from the source subfolder.
					if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GearMaster.exe")))
					{
						process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GearMaster.exe");
					}
					else
					{
						process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "source", "GearMaster.exe");
					}
					process.Start();
					Application.Exit();
					break;
				}
				case 3:
					percentLabel.Text = "Tough luck, the upgrade failed.";
					break;
				}
			});
		}

		private void KillRunningApp()
		{
			try
			{
				Process[] processesByName = Process.GetProcessesByName("GearMaster");
				foreach (Process process in processesByName)
				{
					process.Kill();
				}
			}
			catch
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			progressBar = new System.Windows.Forms.ProgressBar();
			percentLabel = new System.Windows.Forms.Label();
			SuspendLayout();
			progressBar.Location = new System.Drawing.Point(23, 33);
			progressBar.Name = "progressBar";
			progressBar.Size = new System.Drawing.Size(519, 23);
			progressBar.TabIndex = 0;
			percentLabel.AutoSize = true;
			percentLabel.Location = new System.Drawing.Point(549, 38);
			percentLabel.Name = "percentLabel";
			percentLabel.Size = new System.Drawing.Size(23, 15);
			percentLabel.TabIndex = 1;
			percentLabel.Text = "0%";
			AutoScaleDimensions = new System.Drawing.SizeF(8f, 15f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(632, 89);
			Controls.Add(percentLabel);
			Controls.Add(progressBar);
			Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "MainForm";
			base.Text = " ";
			Load += new System.EventHandler(MainForm_Load);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
