/*
 * Scene tests that drive whole rule-F rounds through the Play helpers. They start scene "Main",
 * read the private rule, repre and panel fields of the field handler, drag coulisses onto nodes,
 * click Thomas, and then poll his animator state until a time limit. The start and end nodes are
 * read before any input, because finishing a round changes both.
 */
using System.Collections.Generic;
using System.Linq;
using ColoredCrossroads;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The default round (world Zoo, level 3, rule F) played from the start of scene "Main".</summary>
    public class RuleFRoundTests
    {
        /// <summary>Drags the panel's coulisse of that name onto the node.</summary>
        internal static void PlaceOn(CCRepreEngine repre, string nodeName, string coulisseName)
        {
            // Only a coulisse still on the panel can be chosen, so the same name is not picked
            // twice once one is placed. It is dropped 0.7 units above the node's position.
            var coulisse = Object.FindObjectsOfType<DummyDestinationCoulisse>().First(c => c.PrefixName == coulisseName && c.IsOnPanel);
            Play.Drag(coulisse.transform.position, repre.getNodeByName(nodeName).XY + new Vector2(0f, 0.7f));
        }

        [Fact]
        public void CoulissesOnBothEndsAndAClickOnThomasFinishTheRoundAndStartTheNext()
        {
            var field = Play.StartMain();
            var rules = Play.Get<GameRuleEngineF>(field, "_gameRuleEngine");
            var repre = Play.Get<CCRepreEngine>(field, "_repreEngine");
            string start = rules.StartNodeName, end = rules.DestinationNodeName;
            // Before any input, Thomas stands exactly on the start node.
            Assert.Equal(repre.getNodeByName(start).XY, (Vector2)Play.Thomas.transform.position);

            var route = Play.Get<RoutePanel>(field, "_routePanel");
            // Index -1 reads the last panel entry, so the first and last route symbols go onto the
            // start and end nodes.
            PlaceOn(repre, start, route[0].SymbolName);
            PlaceOn(repre, end, route[-1].SymbolName);
            Play.ClickThomas();

            Assert.True(Play.Until(() => Play.ThomasState == "Walking", 3f));

            // While he walks a panel piece may not move: the drag is refused and it stays home.
            AudioSource.Started.Clear();
            var other = Object.FindObjectsOfType<DummyDestinationCoulisse>().First(c => c.IsOnPanel);
            Play.Drag(other.transform.position, Vector2.zero);
            Assert.True(Play.Heard("click-bad") || Play.Heard("NotNow"));
            Assert.True(other.IsOnPanel);
            // The refused coulisse is not attached to any destination node.
            Assert.DoesNotContain(Play.Get<List<DestinationNode>>(repre, "_destinations"), n => n.DummyCoulisse == other);

            Assert.True(Play.Until(() => Play.ThomasState == "Joyance", 60f));
            Assert.Equal(repre.getNodeByName(end).XY, (Vector2)Play.Thomas.transform.position);
            // The next round starts from the old end, and its new target differs from that node.
            Assert.True(Play.Until(() => rules.StartNodeName == end && Play.ThomasState == "Sit Down", 20f));
            Assert.NotEqual(end, rules.DestinationNodeName);
            Play.AssertNoExceptions();
        }

        [Fact]
        public void AWrongCoulisseOnTheEndMakesThomasCryAndAClickWalksHimBackToTheStart()
        {
            var field = Play.StartMain(seed: 2);
            var rules = Play.Get<GameRuleEngineF>(field, "_gameRuleEngine");
            var repre = Play.Get<CCRepreEngine>(field, "_repreEngine");
            string start = rules.StartNodeName, end = rules.DestinationNodeName;
            var route = Play.Get<RoutePanel>(field, "_routePanel");
            PlaceOn(repre, start, route[0].SymbolName);
            // This picks a coulisse on the panel whose name differs from the last route symbol, so
            // the end gets a wrong one.
            var wrong = Object.FindObjectsOfType<DummyDestinationCoulisse>().First(c => c.IsOnPanel && c.PrefixName != route[-1].SymbolName);
            PlaceOn(repre, end, wrong.PrefixName);
            Play.ClickThomas();

            Assert.True(Play.Until(() => Play.ThomasState == "Cry", 60f));
            // Thomas cries away from the end node. A further click walks him back to the start.
            Assert.NotEqual(repre.getNodeByName(end).XY, (Vector2)Play.Thomas.transform.position);
            Play.ClickThomas();
            Assert.True(Play.Until(() => Play.ThomasState == "Sit Down", 60f));
            Assert.Equal(repre.getNodeByName(start).XY, (Vector2)Play.Thomas.transform.position);
            Play.AssertNoExceptions();
        }
    }
}
