using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from a reset engine with its own persistent-data folder.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            EngineLoop.Reset();
            EngineLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(EngineLoop.PersistentDataPath);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }
    }
}
