using System;
using System.IO;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Studio.Tests
{
    /// <summary>
    /// Base of the tests: one Unity stand-in per process, so each test starts from an empty scene,
    /// runs on the player's synchronization context and has its own persistentDataPath.
    /// </summary>
    public abstract class StudioTest : IDisposable
    {
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "studio-tests", Guid.NewGuid().ToString("N"));

        protected StudioTest()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Dir, "persistent"));
            PlayerPrefs.DeleteAll();
            Host.Reset();
            SynchronizationContext.SetSynchronizationContext(Host.Context);
        }

        public virtual void Dispose()
        {
            Host.Reset();
            SynchronizationContext.SetSynchronizationContext(null);
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        protected static GameObject Ui(string name, GameObject parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
