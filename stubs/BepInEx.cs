// Stand-in for the BepInEx mod loader: the plug-in attribute, the plug-in base class and its log source.
using System;
using System.Reflection;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// This stub drops GUID and Version; the BepInEx attribute keeps all three values as
        /// properties.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
        }

        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Logger = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        protected Logging.ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogDebug(object data) => Log("Debug", data);
        public void LogError(object data) => Log("Error", data);
        public void LogFatal(object data) => Log("Fatal", data);
        public void LogInfo(object data) => Log("Info", data);
        public void LogMessage(object data) => Log("Message", data);
        public void LogWarning(object data) => Log("Warning", data);

        private void Log(string level, object data)
        {
            Console.WriteLine($"[{level}:{sourceName}] {data}");
        }
    }
}
