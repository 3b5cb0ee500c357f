/*
 * Tests the plug-in end to end against the stubs. Each test builds bodies with Bodies.Body and
 * registers some of them under their Addressables keys. It then fills the body catalog, attaches
 * BandDisplays to a new game object, calls ItemDisplayRuleSet.Init, and reads the placements back
 * with Bodies.Rule. Because the hook event is static, Dispose removes BandDisplays.AddDisplay
 * after each test. The tests cover moved placements, untouched displays and bodies, a logged empty
 * group, and edits that run after the game's init and only once.
 */
using System;
using System.IO;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using static BetterBands.Tests.Bodies;

namespace BetterBands.Tests
{
    public class BandDisplaysTests : IDisposable
    {
        /// <summary>
        /// Keys follow the pattern RoR2/Base/{name}/{name}Body.prefab, which is the same pattern
        /// the example uses.
        /// </summary>
        private const string MageKey = "RoR2/Base/Mage/MageBody.prefab";
        private const string CommandoKey = "RoR2/Base/Commando/CommandoBody.prefab";

        public void Dispose()
        {
            // Without this, each test's Attach would add one more AddDisplay to the static event,
            // and a later Init would run it several times. Removing a handler that is not attached
            // does nothing.
            On.RoR2.ItemDisplayRuleSet.Init -= BandDisplays.AddDisplay;
        }

        // As the game does: the bodies are catalogued, then the mod loader attaches the plug-in.
        private static void Attach(params GameObject[] catalog)
        {
            BodyCatalog.allBodyPrefabs = catalog;
            new GameObject("BepInEx_Manager").AddComponent<BandDisplays>();
        }

        // Then the game sets up its display rules.
        private static void Start(params GameObject[] catalog)
        {
            Attach(catalog);
            ItemDisplayRuleSet.Init();
        }

        [Fact]
        public void StartMovesEachListedBodysBandToItsOwnPlacement()
        {
            var mage = Body("MageBody", IceRing);
            var commando = Body("CommandoBody", FireRing);
            Addressables.SetAsset(MageKey, mage);
            Addressables.SetAsset(CommandoKey, commando);

            // The values are compared field by field as exact floats, so each placement must match
            // digit for digit.
            Start(mage, commando);

            var band = Rule(mage, 0);
            Assert.Equal("ClavicleR", band.childName);
            Assert.Equal(new Vector3(-0.00793f, -0.01487f, -0.01729f), band.localPos);
            Assert.Equal(new Vector3(325, 20, 0), band.localAngles);
            Assert.Equal(new Vector3(0.12f, 0.12f, 0.12f), band.localScale);
            band = Rule(commando, 0);
            Assert.Equal("HeadCenter", band.childName);
            Assert.Equal(new Vector3(0.00074f, -0.18093f, 0.00626f), band.localPos);
            Assert.Equal(new Vector3(90, 0, 0), band.localAngles);
            Assert.Equal(new Vector3(0.45f, 0.45f, 0.2f), band.localScale);
        }

        [Fact]
        public void AllThreeBandsMoveOtherDisplaysStayAndAnEmptyGroupIsLogged()
        {
            // The groups are, in order, another display (0), a group with no rules (1), and the
            // three rings (2 to 4). Group 1 is never read, because Rule reads rules[0].
            var mage = Body("MageBody", OtherDisplay, null, IceRing, FireRing, VoidRing);
            Addressables.SetAsset(MageKey, mage);
            var output = new StringWriter();
            var console = Console.Out;
            // The stub logger writes to the console, and its source name comes from the plug-in's
            // BepInPlugin Name. The finally block restores the console so later tests do not write
            // into this writer.
            Console.SetOut(output);
            try
            {
                Start(mage);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal("Chest", Rule(mage, 0).childName);
            Assert.Equal("ClavicleR", Rule(mage, 2).childName);
            Assert.Equal("ClavicleR", Rule(mage, 3).childName);
            Assert.Equal("ClavicleR", Rule(mage, 4).childName);
            Assert.Contains("[Warning:BetterBands] Null asset.", output.ToString());
        }

        [Fact]
        public void BodiesOffTheListNullEntriesAndUnloadedKeysStopNoOtherBody()
        {
            var stranger = Body("HereticBody", IceRing);
            var commando = Body("CommandoBody", IceRing);
            var mage = Body("MageBody", IceRing);
            // Loading the Commando key gives null, and Heretic has no key at all. Commando keeping
            // its chest placement shows that neither case edits a body.
            Addressables.SetAsset(CommandoKey, null);
            Addressables.SetAsset(MageKey, mage);

            // The null entry comes first, so Mage moving shows that the walk over the catalog goes
            // past it.
            Start(null, stranger, commando, mage);

            Assert.Equal("Chest", Rule(stranger, 0).childName);
            Assert.Equal("Chest", Rule(commando, 0).childName);
            Assert.Equal("ClavicleR", Rule(mage, 0).childName);
        }

        [Fact]
        public void EditsFollowTheGamesOwnInitAndRunOnce()
        {
            var mage = Body("MageBody", IceRing);
            Addressables.SetAsset(MageKey, mage);
            string seenByGame = null;
            // The game's hook is attached after the plug-in's. The stub's Run makes the first
            // attached hook the outermost, so the plug-in receives this hook as orig. Reading
            // "Chest" here shows that the plug-in edits only after orig returns.
            On.RoR2.ItemDisplayRuleSet.hook_Init game = orig =>
            {
                seenByGame = Rule(mage, 0).childName;
                orig();
            };
            Attach(mage);
            On.RoR2.ItemDisplayRuleSet.Init += game;
            try
            {
                ItemDisplayRuleSet.Init();
                Assert.Equal("Chest", seenByGame);
                Assert.Equal("ClavicleR", Rule(mage, 0).childName);

                // The band is reset to the chest before Init runs again. Staying at the chest
                // shows that the edit is not applied a second time.
                mage.GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.keyAssetRuleGroups[0].displayRuleGroup.rules[0].childName = "Chest";
                ItemDisplayRuleSet.Init();
                Assert.Equal("Chest", Rule(mage, 0).childName);
            }
            finally
            {
                // Detaching here keeps this hook from running in later tests.
                On.RoR2.ItemDisplayRuleSet.Init -= game;
            }
        }
    }
}
