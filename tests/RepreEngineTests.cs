/*
 * Unit tests for CCRepreEngine on the board that Board.Repre() builds. They cover how a walk is
 * sampled step by step, what direction each heading gives, the height and scale under bridges,
 * road copies and routes, nearest-node searches, owl ports, molehills and the symbols shown for
 * nodes. Every walk test first places Thomas with GetThomasSettingsForNode and then calls
 * GetSettingsForWalk again and again on the same engine. The engine keeps the road, the node being
 * walked and the next node between those calls. So the order of the calls in each test is part of
 * what it checks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace ColoredCrossroads.Tests
{
    public class RepreEngineTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own engine.
        /// Field initializers run before the constructor body, so this engine already exists when
        /// Engine.Reset is called.
        /// </summary>
        readonly CCRepreEngine _repre = Board.Repre();

        public RepreEngineTests()
        {
            Engine.Reset();
        }

        /// <summary>
        /// The settings values are unboxed, so they must be stored as float; a double would throw
        /// InvalidCastException. Both axes are compared to 4 decimal places.
        /// </summary>
        static void AssertAt(IDictionary settings, float x, float y)
        {
            Assert.Equal(x, (float)settings["X"], 4);
            Assert.Equal(y, (float)settings["Y"], 4);
        }

        /// <summary>
        /// Joins node names with commas so that the order of a road can be checked as a single
        /// string, e.g. "C2,i3,D2".
        /// </summary>
        static string Names(IEnumerable<Node> nodes) => string.Join(",", nodes.Select(n => n.name));

        /// <summary>
        /// The Animator is added before the Hill so that tests can later read its "toBury" flag
        /// from the returned hill's object. The cast throws if the named node is not an InsideNode.
        /// </summary>
        Hill PutHill(CCRepreEngine repre, string nodeName)
        {
            var go = new GameObject();
            go.AddComponent<Animator>();
            var hill = go.AddComponent<Hill>();
            ((InsideNode)repre.getNodeByName(nodeName)).moleHill = hill;
            return hill;
        }

        /// <summary>
        /// Uses a fresh engine each time, so one heading check never sees the road of another. It
        /// reads only the Direction of step 0 from the start node.
        /// </summary>
        static Directions Heading(string from, string to, bool backwards)
        {
            var repre = Board.Repre();
            repre.GetThomasSettingsForNode(from);
            return (Directions)repre.GetSettingsForWalk(to, 0, backwards)["Direction"];
        }

        [Fact]
        public void AWalkPassesTheRouteMiddleOfInsideNodesAndFinishesOnTheEndNode()
        {
            // Thomas starts on D1 at the origin, and step 0 of the walk to C1 stays on that spot.
            AssertAt(_repre.GetThomasSettingsForNode("D1"), 0, 0);

            var first = _repre.GetSettingsForWalk("C1", 0, false);
            AssertAt(first, 0, 0);
            Assert.Equal(Directions.RIGHT, (Directions)first["Direction"]);
            Assert.Equal("i1", _repre.NextNodeName);
            // Steps 6 and 12 give (0.5, 0) and (1, 0.5), and by step 12 the walk has reached i1.
            AssertAt(_repre.GetSettingsForWalk("C1", 6, false), 0.5f, 0);
            AssertAt(_repre.GetSettingsForWalk("C1", 12, false), 1, 0.5f);
            Assert.Equal("i1", _repre.ActualNodeName);
            // A step between nodes reports only a position, with no direction, scale or hot-spot
            // entry.
            var between = _repre.GetSettingsForWalk("C1", 15, false);
            AssertAt(between, 1.25f, 0.25f);
            Assert.False(between.Contains("Direction") || between.Contains("Scale") || between.Contains("TmpHotSpotY"));

            // Step 24 ends the walk at (2, 0). The node trackers all move to C1 and no next node
            // is left.
            var last = _repre.GetSettingsForWalk("C1", 24, false);
            Assert.Equal(true, last["Finish"]);
            AssertAt(last, 2, 0);
            Assert.Equal("C1", _repre.ActualNodeName);
            Assert.Equal("C1", _repre.LastStoppedOnNode);
            Assert.Equal("C1", _repre.LastVisitedCrossEndNode);
            Assert.Null(_repre.NextNodeName);

            // The finished road is dropped, so the next walk starts from C1.
            Assert.Equal(Directions.UP, (Directions)_repre.GetSettingsForWalk("C2", 0, false)["Direction"]);
        }

        [Fact]
        public void TheDirectionFollowsTheHeadingAndTurnsRoundWhenWalkingBackwards()
        {
            // Walking backwards gives the opposite of the forward direction: up becomes down and
            // right becomes left.
            Assert.Equal(Directions.UP, Heading("C1", "C2", false));
            Assert.Equal(Directions.DOWN, Heading("C1", "C2", true));
            Assert.Equal(Directions.RIGHT, Heading("C1", "D2", false));
            Assert.Equal(Directions.LEFT, Heading("C1", "D2", true));
            Assert.Equal(Directions.DOWN, Heading("C2", "C1", false));
            Assert.Equal(Directions.UP, Heading("C2", "C1", true));
            Assert.Equal(Directions.LEFT, Heading("D2", "C1", false));
            Assert.Equal(Directions.RIGHT, Heading("D2", "C1", true));
            // The road is stored from D2; walked from C2 its first step goes down-right to i3.
            Assert.Equal(Directions.DOWN, Heading("C2", "D2", false));
            // From D2 that step goes exactly up-left, at 315 degrees, the edge of the up band.
            Assert.Equal(Directions.UP, Heading("D2", "C2", false));
        }

        [Fact]
        public void AFootbridgeLiftsThePathAndAVerticalBridgeLowersAndShrinksIt()
        {
            // The walk goes from C3 to D3, over a footbridge and then under a bridge.
            _repre.GetThomasSettingsForNode("C3");

            // Step 9 is raised onto the footbridge and carries a temporary hot-spot Y of 2.
            var ontoFootbridge = _repre.GetSettingsForWalk("D3", 9, false);
            AssertAt(ontoFootbridge, 4.75f, 2.155f);
            Assert.Equal(2f, (float)ontoFootbridge["TmpHotSpotY"], 4);

            // Step 15 still has the raised hot spot but no Scale entry yet.
            var offFootbridge = _repre.GetSettingsForWalk("D3", 15, false);
            AssertAt(offFootbridge, 5.25f, 2.1875f);
            Assert.Equal(2f, (float)offFootbridge["TmpHotSpotY"], 4);
            Assert.False(offFootbridge.Contains("Scale"));

            // Step 21 is under the bridge. It is lower and has a Scale of 0.675.
            var underBridge = _repre.GetSettingsForWalk("D3", 21, false);
            AssertAt(underBridge, 5.75f, 1.7875f);
            Assert.Equal(0.675f, (float)underBridge["Scale"], 4);
        }

        [Fact]
        public void RoadCopiesStartAtTheAskedNodeAndLeaveTheBoardUntouched()
        {
            Node c2 = _repre.getNodeByName("C2"), d2 = _repre.getNodeByName("D2");

            // The road is stored only once, from D2. Asking from C2 returns a reversed copy that
            // starts at C2.
            var fromC2 = _repre.GetCopyRoadBetweenNodes(c2, d2);
            Assert.Equal("C2,i3,D2", Names(fromC2));
            // Clearing the returned list does not change what later calls return, in either
            // direction.
            fromC2.Clear();
            Assert.Equal("D2,i3,C2", Names(_repre.GetCopyRoadBetweenNodes(d2, c2)));
            Assert.Equal("C2,i3,D2", Names(_repre.GetCopyRoadBetweenNodes(c2, d2)));
            // D1 and D2 have no direct road between them, so the result is null.
            Assert.Null(_repre.GetCopyRoadBetweenNodes(_repre.getNodeByName("D1"), d2));

            var route = new List<string> { "D1", "C1", "C2", "D2" };
            // The inside nodes of each leg are added between the listed names. Shared ends appear
            // once: D1,i1,C1, then C1 to C2 directly, then C2,i3,D2.
            Assert.Equal("D1,i1,C1,C2,i3,D2", Names(_repre.GetAllNodesOnListOfCrossDests(route)));
        }

        [Fact]
        public void TheNearestNodeOfAKindIsMeasuredFromItsRouteMiddleWithinReach()
        {
            // The type argument limits the search to that kind of node. With the default reach, no
            // CrossroadNode is near enough to (0.6, 0.3), so the result is null.
            Assert.Equal("i1", _repre.GetNearestNode<InsideNode>(new Vector3(1, 1.1f, 0)).name);
            Assert.Equal("i1", _repre.GetNearestNode<Node>(new Vector3(0.6f, 0.3f, 0)).name);
            Assert.Equal("D1", _repre.GetNearestNode<DestinationNode>(new Vector3(0.6f, 0.3f, 0)).name);
            Assert.Null(_repre.GetNearestNode<CrossroadNode>(new Vector3(0.6f, 0.3f, 0)));
            // The optional second argument widens the reach to 2.5, and this finds D1 from (0,
            // 2.4).
            Assert.Equal("D1", _repre.GetNearestNode<DestinationNode>(new Vector3(0, 2.4f, 0), 2.5f).name);
        }

        [Fact]
        public void TheNearestMolehillCountsOnlyWithinHalfAUnit()
        {
            // Only i4 and i5 get hills, so the point near i1 at (1, 0.5) finds no molehill.
            PutHill(_repre, "i4");
            PutHill(_repre, "i5");

            Assert.Equal("i5", _repre.GetNearestNodeWithMoleHill(new Vector3(5.6f, 2, 0)).name);
            Assert.Null(_repre.GetNearestNodeWithMoleHill(new Vector3(6.6f, 2, 0)));
            Assert.Null(_repre.GetNearestNodeWithMoleHill(new Vector3(1, 0.5f, 0)));
        }

        [Fact]
        public void TheOwlLandsOnThePortNearestTheRoadEndUnlessAMolehillIsOnTheRoad()
        {
            // Both walk calls must come from the same engine, because the owl port and the next
            // node depend on the walk that is in progress.
            _repre.GetThomasSettingsForNode("C3");
            _repre.GetSettingsForWalk("D3", 0, false);
            Assert.Equal(new Vector2(6, 2), _repre.GetOwlPortPosition());
            Assert.False(_repre.IsNextContainOwl());
            // At step 12 the next node holds the owl, and SetFalseOwlInNodes clears it again.
            _repre.GetSettingsForWalk("D3", 12, false);
            Assert.True(_repre.IsNextContainOwl());
            _repre.SetFalseOwlInNodes();
            Assert.False(_repre.IsNextContainOwl());

            // Walking the same road the other way lands the owl on (5, 2). A hill on i5, which
            // lies on that road, removes the port.
            var back = Board.Repre();
            back.GetThomasSettingsForNode("D3");
            back.GetSettingsForWalk("C3", 0, false);
            Assert.Equal(new Vector2(5, 2), back.GetOwlPortPosition());
            PutHill(back, "i5");
            Assert.Null(back.GetOwlPortPosition());

            // The road from D1 to C1 has no port at all.
            var noPort = Board.Repre();
            noPort.GetThomasSettingsForNode("D1");
            noPort.GetSettingsForWalk("C1", 0, false);
            Assert.Null(noPort.GetOwlPortPosition());
        }

        [Fact]
        public void AMolehillAheadTurnsTheWalkBackFromTheSameSpotAndBuriesHillsOnTheWayBack()
        {
            // The hill on i5 is placed before the walk starts. The steps are then fed in order, so
            // the engine reaches the spot in front of it.
            var ahead = PutHill(_repre, "i5");
            _repre.GetThomasSettingsForNode("C3");
            _repre.GetSettingsForWalk("D3", 0, false);
            _repre.GetSettingsForWalk("D3", 12, false);
            _repre.GetSettingsForWalk("D3", 15, false);
            Assert.False(_repre.IsNextContainMoleHill());
            // Steps 0, 12 and 15 see no hill ahead, and step 16 does.
            var stop = _repre.GetSettingsForWalk("D3", 16, false);
            Assert.True(_repre.IsNextContainMoleHill());
            var behind = PutHill(_repre, "i4");

            // The return value 20 is the step to resume from when walking back. Only the hill
            // behind, on i4, is set to be buried and taken off its node; the hill ahead on i5
            // stays.
            Assert.Equal(20, _repre.StartThomasWalkFromMoleHill());
            Assert.Equal("C3", _repre.LastVisitedCrossEndNode);
            Assert.True(behind.GetComponent<Animator>().GetBool("toBury"));
            Assert.False(_repre.IsNodeContainMoleHill("i4"));
            Assert.False(ahead.GetComponent<Animator>().GetBool("toBury"));
            Assert.True(_repre.IsNodeContainMoleHill("i5"));

            // Walking back from step 20 starts at the same X where the forward walk stopped at
            // step 16, and step 36 finishes on C3 at (4, 2).
            Assert.Equal((float)stop["X"], (float)_repre.GetSettingsForWalk("C3", 20, true)["X"], 4);
            var home = _repre.GetSettingsForWalk("C3", 36, true);
            Assert.Equal(true, home["Finish"]);
            AssertAt(home, 4, 2);
        }

        [Fact]
        public void SymbolsComeFromTheNodesAndRuleFDrawsDistinctOnesFromSevenPickedNames()
        {
            Assert.Equal(new[] { "sun", "blue" }, _repre.NodesToSymbols(new List<string> { "D1", "C2" }));

            // Seeding Unity's generator makes the seven names picked from the eight given the same
            // on every run.
            UnityEngine.Random.InitState(3);
            var names = new List<object> { "a", "b", "c", "d", "e", "f", "g", "h" };
            var ruleF = new CCRepreEngine();
            ruleF.Initialize(Board.Config(), names);
            var picked = ruleF.Picked7Names;
            Assert.Equal(7, picked.Distinct().Count());
            Assert.Subset(new HashSet<string>(names.Cast<string>()), new HashSet<string>(picked));

            // The crossroad C1 keeps its own symbol "red". D1, i1 and D2 each get a different name
            // from the seven picked ones.
            var symbols = ruleF.NodesToSymbolsAndSetRandomDest(new List<string> { "D1", "C1", "i1", "D2" });
            Assert.Equal("red", symbols[1]);
            var drawn = new[] { symbols[0], symbols[2], symbols[3] };
            Assert.Equal(3, drawn.Distinct().Count());
            Assert.Subset(new HashSet<string>(picked), new HashSet<string>(drawn));

            // After ReInitialize, seven non-crossroad nodes get the seven picked names in some
            // order, each exactly once.
            ruleF.ReInitialize();
            var seven = ruleF.NodesToSymbolsAndSetRandomDest(new List<string> { "D1", "D2", "D3", "i1", "i3", "i4", "i5" });
            Assert.Equal(picked.OrderBy(n => n), seven.OrderBy(n => n));
        }
    }
}
