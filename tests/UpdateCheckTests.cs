/*
 * Checks the update flow and the JSON helpers. A global.db naming the TestServer's address is
 * written next to the test binaries, and Server.IsUpgrade is read three times as the conditions
 * change. JsonStl.ToHashObject is checked to keep the keys in order and the nested values intact.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Updater.DORNEVIO;
using Xunit;

namespace Updater.Tests
{
    public class UpdateCheckTests
    {
        static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;

        // Server and FileDb cache what they read, so the whole check runs in this one test, in order.
        [Fact]
        public void ServerOffersAnotherVersionOnlyWhenItAnswersAndTheMainProgramIsInstalled()
        {
            string mainExe = Path.Combine(Here, "GearMaster.exe");
            // Removing the main program's file makes the second check fail when it reads the local
            // version.
            File.Delete(mainExe);
            using (TestServer server = new TestServer())
            {
                File.WriteAllText(Path.Combine(Here, "global.db"), "{\"host\": \"" + server.Host + "\"}");
                Server.LoadLocalHost();

                // The server has not started yet, so the check reports no upgrade instead of
                // throwing.
                Assert.False(Server.IsUpgrade);

                string package = server.Host + "package.7z";
                server.Files["/GE9d81a31a3a0d1fb0ea0abc816de00e46/uku48GA4XQ.tc7zOq0"] =
                    Encoding.UTF8.GetBytes("{\"version\": \"9.9.9.9\", \"package\": \"" + package + "\"}");
                server.Start();
                Exception error = Assert.Throws<Exception>(() => Server.IsUpgrade);
                Assert.Equal("Read local version failed", error.Message);

                // Json.NET's assembly carries a file version, so copying it in as the main program
                // gives a local version that differs from 9.9.9.9.
                File.Copy(typeof(JsonConvert).Assembly.Location, mainExe);
                Assert.True(Server.IsUpgrade);
                Assert.Equal(package, Server.UpgradeUrl);
            }
            Assert.Equal("", FileDb.Get("no such key"));
        }

        [Fact]
        public void JsonKeepsNestedValuesAndGivesEmptyTextForMissingOrNullValues()
        {
            HashObject manifest = JsonStl.ToHashObject("{\"version\": \"1.0.1.0\", \"files\": [\"a\"], \"meta\": {\"b\": 1}, \"package\": null}");

            // Keys keep the order of the document, and arrays and objects stay as JArray and
            // JObject.
            Assert.Equal(new[] { "version", "files", "meta", "package" }, manifest.Keys);
            Assert.IsType<JArray>(manifest["files"]);
            Assert.IsType<JObject>(manifest["meta"]);
            Assert.Equal("1.0.1.0", manifest.GetStringValue("version"));
            Assert.Equal("", manifest.GetStringValue("package"));
            Assert.Equal("", manifest.GetStringValue("missing"));
        }
    }
}
