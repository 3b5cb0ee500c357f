// Plays the host's part: lays out the game's bodies, attaches the plug-in as the mod loader does,
// sets up the display rules as the game does at start-up, and prints every rule.
using BetterBands;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

// Heretic is appended below, so the catalog also holds one body that is not in this array; it is
// still registered under its own Addressables key.
string[] listed = { "Mage", "Commando", "Huntress", "Bandit2", "Toolbot", "Engi", "Merc", "Loader", "Croco", "Captain" };
// Each body gets one rule group per display, every rule at the chest with the same placement, so
// any printed rule that differs from that placement was changed by the plug-in.
var displays = new[] { "DisplayIceRing", "DisplayFireRing", "DisplayVoidRing", "DisplayBehemoth" }.Select(name => new GameObject(name)).ToArray();
var bodies = new List<GameObject>();
foreach (var name in listed.Append("Heretic"))
{
    var body = new GameObject(name + "Body");
    body.AddComponent<CharacterModel>().itemDisplayRuleSet = new ItemDisplayRuleSet
    {
        keyAssetRuleGroups = displays.Select(display => new ItemDisplayRuleSet.KeyAssetRuleGroup
        {
            displayRuleGroup = new DisplayRuleGroup
            {
                rules = new[] { new ItemDisplayRule { followerPrefab = display, childName = "Chest", localPos = new Vector3(0, 0.1f, 0), localAngles = new Vector3(0, 0, 0), localScale = new Vector3(1, 1, 1) } }
            }
        }).ToArray()
    };
    // For example, Mage is stored under "RoR2/Base/Mage/MageBody.prefab", the same key the tests
    // use.
    Addressables.SetAsset($"RoR2/Base/{name}/{name}Body.prefab", body);
    bodies.Add(body);
}
// The catalog must be filled before the plug-in is attached, because the tests follow the same
// order.
BodyCatalog.allBodyPrefabs = bodies.ToArray();

// In the stub, AddComponent runs the plug-in's Awake at once, so whatever it attaches is in place
// before Init runs on the next line.
new GameObject("BepInEx_Manager").AddComponent<BandDisplays>();
ItemDisplayRuleSet.Init();

foreach (var body in BodyCatalog.allBodyPrefabs)
{
    foreach (var group in body.GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.keyAssetRuleGroups)
    {
        foreach (var rule in group.displayRuleGroup.rules)
        {
            // Vectors print with invariant culture; for example, the chest position prints as "(0,
            // 0.1, 0)".
            Console.WriteLine($"{body.name} {rule.followerPrefab.name} {rule.childName} {rule.localPos} {rule.localAngles} {rule.localScale}");
        }
    }
}
