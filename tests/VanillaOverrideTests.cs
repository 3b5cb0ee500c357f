/*
 * Checks that VanillaOverride.OverrideDisplay rewrites only the group whose display is the given
 * prefab, copying in the child name, position, angles and scale. The group for another ring keeps
 * its chest placement, and an empty group ahead of both does not stop the call.
 */
using UnityEngine;
using Xunit;
using static BetterBands.Tests.Bodies;

namespace BetterBands.Tests
{
    public class VanillaOverrideTests
    {
        [Fact]
        public void OverrideDisplayMovesOnlyTheGivenPrefabsGroup()
        {
            var body = Body("MageBody", null, IceRing, FireRing);

            VanillaOverride.OverrideDisplay(body, IceRing, "HandR", new Vector3(1, 2, 3), new Vector3(4, 5, 6), new Vector3(7, 8, 9));

            var moved = Rule(body, 1);
            Assert.Equal("HandR", moved.childName);
            Assert.Equal(new Vector3(1, 2, 3), moved.localPos);
            Assert.Equal(new Vector3(4, 5, 6), moved.localAngles);
            Assert.Equal(new Vector3(7, 8, 9), moved.localScale);
            Assert.Equal("Chest", Rule(body, 2).childName);
        }
    }
}
