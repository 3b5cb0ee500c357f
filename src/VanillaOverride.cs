/*
 * Moves the first display rule of one item on a character model to a new child, position, rotation
 * and scale.
 */
using RoR2;
using UnityEngine;

namespace BetterBands
{
    public class VanillaOverride
    {
        public static void OverrideDisplay(GameObject mdl, GameObject item, string chName, Vector3 pos, Vector3 angle, Vector3 scale)
        {
            foreach (var idrg in mdl.GetComponentInChildren<CharacterModel>().itemDisplayRuleSet.keyAssetRuleGroups)
            {
                // Any exception, such as from an empty rules array, is swallowed and the loop goes
                // on.
                try
                {
                    // Only each group's first rule is checked and changed.
                    if (idrg.displayRuleGroup.rules[0].followerPrefab == item)
                    {
                        idrg.displayRuleGroup.rules[0].localPos = pos;
                        idrg.displayRuleGroup.rules[0].localScale = scale;
                        idrg.displayRuleGroup.rules[0].localAngles = angle;
                        idrg.displayRuleGroup.rules[0].childName = chName;
                    }
                }
                catch { }
            }
        }
    }
}
