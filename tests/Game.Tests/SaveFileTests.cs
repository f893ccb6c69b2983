/*
 * Checks that SaveFile.LoadOrCreate falls back to default data, with level index 0, when the
 * profile file is missing, empty or holds truncated JSON, and that it rewrites the file whenever
 * it does so.
 */
using System.IO;
using Prinetix.Swaperoo;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveFileTests : EngineTest
    {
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

            // The JSON is cut off before its closing brace, so the 2 it names must not be applied
            // and defaults are kept.
            File.WriteAllText(path, "{\"CurrentLevelIndex\": 2");
            SaveFile.LoadOrCreate();
            Assert.Equal(0, SaveFile.Current.CurrentLevelIndex);
            // The test expects Load on a fresh instance to succeed once LoadOrCreate has replaced
            // the broken file.
            Assert.True(ScriptableObject.CreateInstance<SaveFile>().Load());
        }
    }
}
