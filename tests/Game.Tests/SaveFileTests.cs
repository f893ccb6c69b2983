using System.IO;
using Prinetix.Swaperoo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveFileTests : EngineTest
    {
        [Fact]
        public void ProgressAndOptionsSurviveARestart()
        {
            SaveFile.LoadOrCreate();
            SaveFile.Current.CurrentLevelIndex = 3;
            SaveFile.Current.GameFinished = true;
            SaveFile.Current.SetOption("fov", 75);

            EngineLoop.Reset();
            SaveFile.LoadOrCreate();

            Assert.Equal(3, SaveFile.Current.CurrentLevelIndex);
            Assert.True(SaveFile.Current.GameFinished);
            Assert.Equal(75, SaveFile.Current.GetOption("fov", 60));
            Assert.Equal(1, SaveFile.Current.GetOption("unknown", 1));
        }

        [Fact]
        public void AMissingOrCorruptFileIsReplacedByDefaults()
        {
            var path = Path.Combine(Application.persistentDataPath, "profile.adg");
            SaveFile.LoadOrCreate();
            Assert.True(File.Exists(path));
            Assert.Equal(0, SaveFile.Current.CurrentLevelIndex);

            File.WriteAllText(path, "");
            SaveFile.LoadOrCreate();

            Assert.Equal(0, SaveFile.Current.CurrentLevelIndex);
            Assert.NotEqual("", File.ReadAllText(path));
        }
    }
}
