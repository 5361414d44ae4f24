/*
 * Exercises FileDownloader end to end against a local TestServer while recording the State of
 * every Progress report. A package built with the 7z tool is served, downloaded and unpacked into
 * the downloader's AppDirectory, and its temporary file is then removed. A run that succeeds
 * reports 1, 1 and then 2. A missing, broken or empty source ends on 3 and never reports 2.
 * RunHiddenProcess is also called directly, to unpack into a folder whose name contains a space.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Downloader;
using DownloadEvents;
using Xunit;

namespace Updater.Tests
{
    public class InstallTests
    {
        [Fact]
        public void DownloadUnpacksThePackageIntoTheAppDirectoryAndDeletesIt()
        {
            string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(work);
            File.WriteAllText(Path.Combine(work, "payload.txt"), "new version");
            // Builds a password-protected archive with the 7z command line in the work folder, so
            // the tool must be found on the PATH.
            Process pack = Process.Start(new ProcessStartInfo("7z", "a -pYOUR_ARCHIVE_PASSWORD package.7z payload.txt")
            {
                WorkingDirectory = work,
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The output is read to its end before waiting, so the child process cannot block on a
            // full pipe.
            pack.StandardOutput.ReadToEnd();
            pack.WaitForExit();

            using (TestServer server = new TestServer())
            {
                server.Files["/package.7z"] = File.ReadAllBytes(Path.Combine(work, "package.7z"));
                server.Start();
                FileDownloader downloader = new FileDownloader(server.Host + "package.7z");
                string installed = Path.Combine(downloader.AppDirectory, "payload.txt");
                // The payload is deleted first, so the later read proves that this download wrote
                // it.
                File.Delete(installed);
                List<int> states = new List<int>();
                downloader.Progress += (sender, e) => states.Add(e.State);

                downloader.Download();

                // On success the handler sees state 1 twice and then state 2 once.
                Assert.Equal(new[] { 1, 1, 2 }, states);
                Assert.Equal("new version", File.ReadAllText(installed));
                Assert.False(File.Exists(Path.Combine(downloader.TempFolder, downloader.tempFileName)));
            }
            string spaced = Path.Combine(work, "with space");
            // A target path containing a space checks that RunHiddenProcess unpacks into it and
            // returns true.
            Assert.True(FileDownloader.RunHiddenProcess(Path.Combine(work, "package.7z"), spaced));
            Assert.Equal("new version", File.ReadAllText(Path.Combine(spaced, "payload.txt")));
            Directory.Delete(work, true);
        }

        [Fact]
        public void AMissingOrBrokenPackageIsReportedAsAFailure()
        {
            using (TestServer server = new TestServer())
            {
                // A 404 for missing.7z and three bytes that are no archive give two separate
                // failure cases, and each must end on state 3 with its temporary file gone.
                server.Files["/broken.7z"] = new byte[] { 1, 2, 3 };
                server.Start();
                foreach (string package in new[] { "missing.7z", "broken.7z" })
                {
                    FileDownloader downloader = new FileDownloader(server.Host + package);
                    List<int> states = new List<int>();
                    downloader.Progress += (sender, e) => states.Add(e.State);

                    downloader.Download();

                    Assert.Equal(3, states[states.Count - 1]);
                    Assert.DoesNotContain(2, states);
                    Assert.False(File.Exists(Path.Combine(downloader.TempFolder, downloader.tempFileName)));
                }
            }
        }

        [Fact]
        public void EmptyUrlReportsAnErrorAndDownloadsNothing()
        {
            FileDownloader downloader = new FileDownloader("");
            List<DownloadProgressArgs> reports = new List<DownloadProgressArgs>();
            downloader.Progress += (sender, e) => reports.Add(e);

            downloader.Download();

            // An empty URL gives exactly one report, with state 3, and no bytes are received.
            Assert.Equal(3, Assert.Single(reports).State);
            Assert.Equal(0L, downloader.bytesReceived);
        }
    }
}
