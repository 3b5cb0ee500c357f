/*
 * Moves where three ring items are displayed on ten survivor bodies, after the game has built its
 * item display rule sets. In Awake the plugin hooks ItemDisplayRuleSet.Init. When Init runs, the
 * hook lets the game's Init finish, loads the ten body prefabs through Addressables and finds them
 * in the body catalog by reference. On each match, every rule group whose first rule's follower
 * prefab is DisplayIceRing, DisplayFireRing or DisplayVoidRing gets a new anchor child, position,
 * angles and scale. The hook then removes itself, and a static Log wrapper gives the hook the
 * plugin's logger.
 */
using BepInEx;
using System;
using UnityEngine;
using RoR2;
using System.Security;
using System.Security.Permissions;
using UnityEngine.AddressableAssets;

[module: UnverifiableCode]
#pragma warning disable CS0618
[assembly: SecurityPermission(SecurityAction.RequestMinimum, SkipVerification = true)]

namespace BetterBands
{
    /// <summary>
    /// Static front for the plugin's ManualLogSource, so static code such as the display hook can
    /// log without a plugin instance. Every method forwards straight to the stored source, so
    /// calling any of them before Init throws a NullReferenceException.
    /// </summary>
    internal static class Log
    {
        /// <summary>
        /// Null until Init stores the source.
        /// </summary>
        private static BepInEx.Logging.ManualLogSource _logSource;

        /// <summary>
        /// Called from Awake with the plugin's Logger; calling it again replaces the stored source.
        /// </summary>
        internal static void Init(BepInEx.Logging.ManualLogSource logSource)
        {
            _logSource = logSource;
        }

        /// <summary>
        /// Each level method passes data unchanged to the ManualLogSource method of the same level.
        /// </summary>
        internal static void Debug(object data)
        {
            _logSource.LogDebug(data);
        }
        internal static void Error(object data)
        {
            _logSource.LogError(data);
        }
        internal static void Fatal(object data)
        {
            _logSource.LogFatal(data);
        }
        internal static void Info(object data)
        {
            _logSource.LogInfo(data);
        }
        internal static void Message(object data)
        {
            _logSource.LogMessage(data);
        }
        internal static void Warning(object data)
        {
            _logSource.LogWarning(data);
        }
    }

    /// <summary>
    /// BepInEx reads this attribute to find and identify the plugin; its three values are the
    /// constants below.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class BandDisplays : BaseUnityPlugin
    {
        /// <summary>
        /// Identifier BepInEx registers the plugin under; changing it makes the loader, and
        /// anything that refers to the plugin by this ID, treat it as a different plugin.
        /// </summary>
        public const string PluginGUID = "altatro.BetterBands";
        public const string PluginAuthor = "altatro";
        public const string PluginName = "BetterBands";
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// Subscribes AddDisplay to the On hook for ItemDisplayRuleSet.Init, so the game's Init
        /// call is routed through AddDisplay, which gets the original method as a delegate. Calling
        /// Enable twice would subscribe the handler twice and run the rewrite twice per Init.
        /// </summary>
        internal static void Enable()
        {
            On.RoR2.ItemDisplayRuleSet.Init += AddDisplay;
        }
        /// <summary>
        /// Removes the same handler; AddDisplay calls this at its end so the rewrite happens once.
        /// </summary>
        internal static void Disable()
        {
            On.RoR2.ItemDisplayRuleSet.Init -= AddDisplay;
        }
        /// <summary>
        /// Unity calls Awake when the plugin component starts. The hook is installed before
        /// Log.Init, and AddDisplay only logs when the game later calls Init, by which point the
        /// logger has been set.
        /// </summary>
        private void Awake()
        {
            Enable();
            Log.Init(Logger);
        }

        /// <summary>
        /// Hook body: runs the game's Init, overwrites ring placements for the ten bodies, then
        /// unhooks. Bodies outside the ten, and rule groups whose first rule names another prefab,
        /// keep what Init built.
        /// </summary>
        public static void AddDisplay(On.RoR2.ItemDisplayRuleSet.orig_Init originalInit)
        {
            // The game's own Init runs before any edits, so the changes below are made on top of
            // what it sets up rather than ahead of it.
            originalInit();

            // Each load blocks until the Addressables operation completes, because
            // WaitForCompletion waits synchronously. The results serve only as references for the
            // == checks against catalog entries, so a body matches only if the catalog holds the
            // same object the load returns.
            var mageBody = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/MageBody.prefab").WaitForCompletion();
            var commandoBody = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion();
            var huntressBody = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Huntress/HuntressBody.prefab").WaitForCompletion();
            var banditBody = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Bandit2/Bandit2Body.prefab").WaitForCompletion();
            var toolbotBody = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Toolbot/ToolbotBody.prefab").WaitForCompletion();
            var engiBody = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Engi/EngiBody.prefab").WaitForCompletion();
            var mercBody = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Merc/MercBody.prefab").WaitForCompletion();
            var loaderBody = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Loader/LoaderBody.prefab").WaitForCompletion();
            var crocoBody = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Croco/CrocoBody.prefab").WaitForCompletion();
            var captainBody = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Captain/CaptainBody.prefab").WaitForCompletion();
            // Each catalog prefab is tested against all ten references in turn; a prefab that
            // matches none passes through untouched.
            foreach (var body in BodyCatalog.allBodyPrefabs)
            {
                // Outer guard: an exception outside the per-group try, for example a body without
                // a CharacterModel child or with no rule set, abandons that body silently, with
                // nothing logged, and the loop goes on to the next catalog entry.
                try
                {
                    // Null catalog entries are skipped.
                    if (body != null)
                    {
                        // Mage: the ring is anchored to ClavicleR at a uniform scale of 0.12.
                        if (body == mageBody)
                        {
                            
                            // Scans every key asset rule group in this body's model rule set. Only
                            // the group's first rule is tested and changed, so a ring rule in a
                            // later position stays as it was.
                            foreach (var keyassetRuleGroup in (body.GetComponentInChildren<CharacterModel>()).itemDisplayRuleSet.keyAssetRuleGroups)
                            {
                                // Per-group guard: an empty rules array (index out of range) or a
                                // first rule with no follower prefab throws here. It logs one
                                // warning and moves on to the next group, so one bad group does
                                // not stop the rest.
                                try
                                {
                                    // The names are compared exactly and case-sensitively. Any of
                                    // the three ring names selects the group, and all three then
                                    // get the same placement on this body.
                                    if (keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayIceRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayFireRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayVoidRing"))
                                    {
                                        // The child name picks the model transform the ring
                                        // attaches to; position, angles and scale that follow are
                                        // taken relative to that transform.
                                        keyassetRuleGroup.displayRuleGroup.rules[0].childName = "ClavicleR";
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localPos = new Vector3(-0.00793f, -0.01487f, -0.01729f);
                                        // 325 on the first axis is the same rotation as -35
                                        // degrees.
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localAngles = new Vector3(325f, 20f, 0f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localScale = new Vector3(0.12f, 0.12f, 0.12f);
                                    }
                                }
                                catch
                                {
                                    // Index errors and missing prefabs both produce this same
                                    // message, so the log does not tell them apart.
                                    Log.Warning("Null asset.");
                                }
                            }
                        }
                        // Commando: anchored to HeadCenter with scale (0.45, 0.45, 0.2), so the
                        // ring is flattened along its local z axis.
                        if (body == commandoBody)
                        {
                            // Same scan and same three-name test as the mage block; only the
                            // anchor and the four placement values differ.
                            foreach (var keyassetRuleGroup in (body.GetComponentInChildren<CharacterModel>()).itemDisplayRuleSet.keyAssetRuleGroups)
                            {
                                try
                                {
                                    if (keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayIceRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayFireRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayVoidRing"))
                                    {
                                        keyassetRuleGroup.displayRuleGroup.rules[0].childName = "HeadCenter";
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localPos = new Vector3(0.00074f, -0.18093f, 0.00626f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localAngles = new Vector3(90f, 0f, 0f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localScale = new Vector3(0.45f, 0.45f, 0.2f);
                                    }
                                }
                                catch
                                {
                                    Log.Warning("Null asset.");
                                }
                            }
                        }
                        // Huntress: HeadCenter again, with a uniform scale of 0.2; 353.8943 on the
                        // second axis is about 6.1 degrees short of a full turn.
                        if (body == huntressBody)
                        {
                            foreach (var keyassetRuleGroup in (body.GetComponentInChildren<CharacterModel>()).itemDisplayRuleSet.keyAssetRuleGroups)
                            {
                                try
                                {
                                    if (keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayIceRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayFireRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayVoidRing"))
                                    {
                                        keyassetRuleGroup.displayRuleGroup.rules[0].childName = "HeadCenter";
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localPos = new Vector3(-0.00581f, -0.15465f, -0.00326f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localAngles = new Vector3(90f, 353.8943f, 0f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localScale = new Vector3(0.2f, 0.2f, 0.2f);
                                    }
                                }
                                catch
                                {
                                    Log.Warning("Null asset.");
                                }
                            }
                        }
                        // Bandit: the prefab loaded is Bandit2Body, and the ring is anchored to
                        // the Head child.
                        if (body == banditBody)
                        {
                            foreach (var keyassetRuleGroup in (body.GetComponentInChildren<CharacterModel>()).itemDisplayRuleSet.keyAssetRuleGroups)
                            {
                                try
                                {
                                    if (keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayIceRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayFireRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayVoidRing"))
                                    {
                                        keyassetRuleGroup.displayRuleGroup.rules[0].childName = "Head";
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localPos = new Vector3(0.00081f, -0.06583f, 0.01264f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localAngles = new Vector3(80.00002f, 180f, 180f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localScale = new Vector3(0.15f, 0.15f, 0.15f);
                                    }
                                }
                                catch
                                {
                                    Log.Warning("Null asset.");
                                }
                            }
                        }
                        // Toolbot: anchored to Neck, with an offset of about 2.07 on y and a scale
                        // of 2.3. These values are in the child transform's local space, so
                        // magnitudes from one body cannot be carried over to another.
                        if (body == toolbotBody)
                        {
                            foreach (var keyassetRuleGroup in (body.GetComponentInChildren<CharacterModel>()).itemDisplayRuleSet.keyAssetRuleGroups)
                            {
                                try
                                {
                                    if (keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayIceRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayFireRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayVoidRing"))
                                    {
                                        keyassetRuleGroup.displayRuleGroup.rules[0].childName = "Neck";
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localPos = new Vector3(-0.02293f, 2.07109f, 0.38638f);
                                        // 1E-05 is 0.00001, so the last two axes are effectively
                                        // unrotated.
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localAngles = new Vector3(60f, 1E-05f, 1E-05f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localScale = new Vector3(2.3f, 2.3f, 2.3f);
                                    }
                                }
                                catch
                                {
                                    Log.Warning("Null asset.");
                                }
                            }
                        }
                        // Engi: HeadCenter with scale (0.45, 0.45, 0.175), a little thinner on z
                        // than the commando setting.
                        if (body == engiBody)
                        {
                            foreach (var keyassetRuleGroup in (body.GetComponentInChildren<CharacterModel>()).itemDisplayRuleSet.keyAssetRuleGroups)
                            {
                                try
                                {
                                    if (keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayIceRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayFireRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayVoidRing"))
                                    {
                                        keyassetRuleGroup.displayRuleGroup.rules[0].childName = "HeadCenter";
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localPos = new Vector3(0.00274f, -0.03971f, 0.00236f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localAngles = new Vector3(70.00002f, 180f, 180f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localScale = new Vector3(0.45f, 0.45f, 0.175f);
                                    }
                                }
                                catch
                                {
                                    Log.Warning("Null asset.");
                                }
                            }
                        }
                        // Merc: Head, with the same angles as Engi (70.00002, 180, 180) and scale
                        // (0.2, 0.2, 0.15).
                        if (body == mercBody)
                        {
                            foreach (var keyassetRuleGroup in (body.GetComponentInChildren<CharacterModel>()).itemDisplayRuleSet.keyAssetRuleGroups)
                            {
                                try
                                {
                                    if (keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayIceRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayFireRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayVoidRing"))
                                    {
                                        keyassetRuleGroup.displayRuleGroup.rules[0].childName = "Head";
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localPos = new Vector3(-0.00102f, -0.01095f, 0.01069f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localAngles = new Vector3(70.00002f, 180f, 180f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localScale = new Vector3(0.2f, 0.2f, 0.15f);
                                    }
                                }
                                catch
                                {
                                    Log.Warning("Null asset.");
                                }
                            }
                        }
                        // Loader: Neck; 300 on the first axis equals -60 degrees, with scale
                        // (0.15, 0.15, 0.2) deeper on z than on x and y.
                        if (body == loaderBody)
                        {
                            foreach (var keyassetRuleGroup in (body.GetComponentInChildren<CharacterModel>()).itemDisplayRuleSet.keyAssetRuleGroups)
                            {
                                try
                                {
                                    if (keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayIceRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayFireRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayVoidRing"))
                                    {
                                        keyassetRuleGroup.displayRuleGroup.rules[0].childName = "Neck";
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localPos = new Vector3(0.0079f, 0.04562f, -0.00803f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localAngles = new Vector3(300f, 180f, 180f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localScale = new Vector3(0.15f, 0.15f, 0.2f);
                                    }
                                }
                                catch
                                {
                                    Log.Warning("Null asset.");
                                }
                            }
                        }
                        // Croco: HeadCenter with scale (5, 5, 3) and an offset of about -1.49 on y
                        // and -0.69 on z, the largest values in this method.
                        if (body == crocoBody)
                        {
                            foreach (var keyassetRuleGroup in (body.GetComponentInChildren<CharacterModel>()).itemDisplayRuleSet.keyAssetRuleGroups)
                            {
                                try
                                {
                                    if (keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayIceRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayFireRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayVoidRing"))
                                    {
                                        keyassetRuleGroup.displayRuleGroup.rules[0].childName = "HeadCenter";
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localPos = new Vector3(-0.04129f, -1.49135f, -0.68773f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localAngles = new Vector3(85.00001f, 0f, 0f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localScale = new Vector3(5f, 5f, 3f);
                                    }
                                }
                                catch
                                {
                                    Log.Warning("Null asset.");
                                }
                            }
                        }
                        // Captain: Neck; 270 on the first axis equals -90 degrees, with scale
                        // (0.25, 0.25, 0.15).
                        if (body == captainBody)
                        {
                            foreach (var keyassetRuleGroup in (body.GetComponentInChildren<CharacterModel>()).itemDisplayRuleSet.keyAssetRuleGroups)
                            {
                                try
                                {
                                    if (keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayIceRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayFireRing") || keyassetRuleGroup.displayRuleGroup.rules[0].followerPrefab.name.Equals("DisplayVoidRing"))
                                    {
                                        keyassetRuleGroup.displayRuleGroup.rules[0].childName = "Neck";
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localPos = new Vector3(-0.00911f, 0.0431f, 0.01236f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localAngles = new Vector3(270f, 0.07719f, 0f);
                                        keyassetRuleGroup.displayRuleGroup.rules[0].localScale = new Vector3(0.25f, 0.25f, 0.15f);
                                    }
                                }
                                catch
                                {
                                    Log.Warning("Null asset.");
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // Unhooks after the first full pass. The edits already made stay in place, but a later
            // Init call would run the game's Init alone and would not reapply them unless Enable
            // is called again.
            Disable();
        }
    }
}
