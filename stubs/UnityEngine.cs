// Stand-in for the Unity engine: objects, components, game objects, vectors and the Addressables asset loader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class Component : Object
    {
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        // As the engine does, a new component's Awake runs as soon as it is attached.
        public T AddComponent<T>() where T : Component
        {
            var component = Activator.CreateInstance<T>();
            components.Add(component);
            component.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        /// <summary>
        /// This stub searches only the object's own components, while Unity's
        /// GetComponentInChildren also searches child objects.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// This stub prints each component in full, while Unity's Vector3 rounds each one to a
        /// fixed number of decimals.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z);
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<object, Object> assets = new Dictionary<object, Object>();

        // The game's side: puts an asset under the key that loads it.
        public static void SetAsset(object key, Object asset)
        {
            assets[key] = asset;
        }

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            assets.TryGetValue(key, out var asset);
            return new AsyncOperationHandle<T>(asset is T found ? found : default);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        internal AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion()
        {
            return result;
        }
    }
}
