// Stand-in for the game: its character models, display rule sets and body catalog, and the hook
// event that the hook library generates for ItemDisplayRuleSet.Init.
using System;
using UnityEngine;

namespace RoR2
{
    public class CharacterModel : MonoBehaviour
    {
        public ItemDisplayRuleSet itemDisplayRuleSet;
    }

    public class ItemDisplayRuleSet
    {
        public KeyAssetRuleGroup[] keyAssetRuleGroups;

        // Called when the game sets up its display rules. The host has laid the rules already, so
        // the game's own init does nothing more; the hooks attached to it run around it.
        public static void Init()
        {
            global::On.RoR2.ItemDisplayRuleSet.Run(() => { });
        }

        public struct KeyAssetRuleGroup
        {
            public DisplayRuleGroup displayRuleGroup;
        }
    }

    public struct DisplayRuleGroup
    {
        public ItemDisplayRule[] rules;
    }

    public struct ItemDisplayRule
    {
        public GameObject followerPrefab;
        public string childName;
        public Vector3 localPos;
        public Vector3 localAngles;
        public Vector3 localScale;
    }

    public static class BodyCatalog
    {
        public static GameObject[] allBodyPrefabs;
    }
}

namespace On.RoR2
{
    public static class ItemDisplayRuleSet
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);

        public static event hook_Init Init;

        // Runs the hooks attached when the call starts, in the order they were attached, each
        // handed the next as orig and the last handed the game's own init.
        internal static void Run(orig_Init own)
        {
            var next = own;
            var hooks = Init?.GetInvocationList() ?? new Delegate[0];
            for (var i = hooks.Length - 1; i >= 0; i--)
            {
                var hook = (hook_Init)hooks[i];
                var inner = next;
                next = () => hook(inner);
            }
            next();
        }
    }
}
