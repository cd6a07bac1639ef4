/*
 * Tests how saves are written and read back. A theory saves and reloads a GameData in each
 * ConversionMode and compares the two by their JSON text. A second test lets the booted game save
 * and reads the file with its configured writeMode. The conflict test prepares local data older
 * than an upload from another device, serves fake LOAD_USER_INFO and upload answers that point at
 * a file in the data folder, and accepts the conflict window. It then waits until the game runs
 * again on the cloud save's gold.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests.Boot
{
    /// <summary>BOOT-3: the save files in each mode the game writes, read back equal.</summary>
    public class BootSaveTests : BootTestBase
    {
        [Theory]
        [InlineData(ConversionMode.Plain)]
        [InlineData(ConversionMode.Compressed)]
        [InlineData(ConversionMode.CompressedAndEncrypted)]
        public void SaveIsWrittenUnderTheDataFolderInTheModeAndReadBackEqual(ConversionMode _mode)
        {
            GameData save = PlayedSave();
            save.fightersName = "House of Marcus";

            LocalSaveGame<GameData>.Save("Slot", save, _mode);
            // Load must come from the file: if the data held in memory were not cleared, Load
            // could return save itself and the NotSame check would fail.
            LocalSaveGame<GameData>.OverwriteData(null);
            GameData loaded = LocalSaveGame<GameData>.Load("Slot", _mode, true);

            string path = Path.Combine(this.dataFolder, "Slot.sav");
            Assert.True(File.Exists(path));
            string raw = Encoding.UTF8.GetString(File.ReadAllBytes(path));
            // The name can be read in the raw bytes only in Plain mode; the compressed modes must
            // hide it.
            Assert.Equal(_mode == ConversionMode.Plain, raw.Contains("House of Marcus"));
            Assert.NotSame(save, loaded);
            // The two objects are compared through their JSON text, so every serialised field must
            // match.
            Assert.Equal(JsonConvert.SerializeObject(save), JsonConvert.SerializeObject(loaded));
        }

        [Fact]
        public void TheGameSavesInItsConfiguredMode()
        {
            this.BootToPlay();
            GameFSM.gameData.fightersName = "House of Marcus";
            SaveGameManager.Instance.ForceLocalSave();

            bool success;
            byte[] bytes = File.ReadAllBytes(Path.Combine(this.dataFolder, typeof(GameData).ToString() + ".sav"));
            // Deserialising with the game's own writeMode only succeeds if the file was written in
            // that mode.
            GameData read = FENLAREXSerializator<GameData>.TryToDeserialize(bytes, out success, this.Game.writeMode);
            Assert.True(success);
            Assert.Equal("House of Marcus", read.fightersName);
        }
    
        [Fact]
        public void AnotherDevicesNewerCloudSaveOpensTheConflictWindowAndYesTakesIt()
        {
            // This device uploaded an hour ago and played since; the other device wrote later still.
            DateTime now = DateTime.UtcNow;
            UserLocalData local = new UserLocalData();
            // This device last uploaded an hour ago and last wrote locally thirty minutes ago, so
            // its local save is newer than its own upload.
            local.user.SetLastTimeWriteOnlineUtc(now.AddHours(-1));
            local.user.SetLastTimeWriteLocalUtc(now.AddMinutes(-30));
            LocalSaveGame<UserLocalData>.Save(typeof(UserLocalData).ToString(), local, ConversionMode.CompressedAndEncrypted);
            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), PlayedSave(), ConversionMode.CompressedAndEncrypted);
            GameData cloud = PlayedSave();
            cloud.resources["GOLD"] = 5000;
            // The cloud save, different only in its 5000 gold, is written in ConversionMode.None
            // under the upload id UP1 that the server answer names.
            File.WriteAllBytes(Path.Combine(this.dataFolder, "UP1"), FENLAREXSerializator<GameData>.SerializeToBytes(cloud, ConversionMode.None));
            // Milliseconds since the Unix epoch for five minutes ago, which is later than both
            // local timestamps.
            long written = (long)(now.AddMinutes(-5) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            this.ServeOnline();
            this.answers["LOAD_USER_INFO"] = _r => Json("{'scriptData': {'player': {'playerID': 'P1', 'deviceName': 'OtherPhone', 'time': " + written
                + ", 'gameDataUploadId': 'UP1', 'compatibilityVersion': 1}}}");
            // The upload id from the request is joined to a file URL, so UP1 resolves to the file
            // written above in the data folder.
            this.answers[".GetUploadedRequest"] = _r => Json("{'url': 'file://" + this.dataFolder + "/" + _r.GetString("uploadId") + "'}");

            this.Boot();
            SaveGameConflictWindow window = FENLAREXOnlineManager.Instance.conflictWindow;
            Assert.True(this.StepUntil(() => window.IsOpened, 600), string.Join(",", this.entered) + " " + EngineLoop.lastException);
            Assert.Equal("OtherPhone", window.onlineDevice.text);

            window.yesButton.Button.onClick.Invoke();
            // The cloud save replaces the local one and the game restarts on it.
            Assert.True(this.StepUntil(() => GameFSM.Instance != null && GameFSM.Instance.IsInitializationDone && GameFSM.gameData.resources["GOLD"] == 5000),
                string.Join(",", this.entered) + " " + EngineLoop.lastException);
        }
    }
}
