using RoR2;
using UnityEngine;
using Xunit;

// The plug-in, the hook event, Addressables and the body catalog are static state shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BetterBands.Tests
{
    internal static class Bodies
    {
        internal static readonly GameObject IceRing = new GameObject("DisplayIceRing");
        internal static readonly GameObject FireRing = new GameObject("DisplayFireRing");
        internal static readonly GameObject VoidRing = new GameObject("DisplayVoidRing");
        internal static readonly GameObject OtherDisplay = new GameObject("DisplayBehemoth");

        // A body whose rule set holds a group for each display, each rule at the chest; a null
        // display gives a group with no rules.
        internal static GameObject Body(string name, params GameObject[] displays)
        {
            var groups = new ItemDisplayRuleSet.KeyAssetRuleGroup[displays.Length];
            for (var i = 0; i < displays.Length; i++)
            {
                groups[i].displayRuleGroup.rules = displays[i] == null
                    ? new ItemDisplayRule[0]
                    : new[] { new ItemDisplayRule { followerPrefab = displays[i], childName = "Chest" } };
            }
            var body = new GameObject(name);
            body.AddComponent<CharacterModel>().itemDisplayRuleSet = new ItemDisplayRuleSet { keyAssetRuleGroups = groups };
            return body;
        }

        internal static ItemDisplayRule Rule(GameObject body, int group)
        {
            return body.GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.keyAssetRuleGroups[group].displayRuleGroup.rules[0];
        }
    }
}
