/*
 * Unit tests for the round logic of GameRulesEngine and its rule classes B to F, made through
 * CreateAndGet on five fixed destination names. Start seeds Unity's generator before creating and
 * initializing an engine, so that random targets and routes can be repeated. Target and Pick reach
 * members that each subclass declares on its own. Each test drives rounds in order: a target is
 * read, IsFinishOfRound moves the start to the node reached, and NextRound sets up the next round.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Random = UnityEngine.Random;

namespace ColoredCrossroads.Tests
{
    public class RuleEngineTests
    {
        static List<string> Destinations() => new List<string> { "A", "B", "1", "2", "3" };

        /// <summary>
        /// Builds one route for each given length, named n0 to n(n-1). For example, Routes(4, 2)
        /// gives [n0,n1,n2,n3] and [n0,n1].
        /// </summary>
        static List<List<string>> Routes(params int[] lengths) =>
            lengths.Select(n => Enumerable.Range(0, n).Select(i => "n" + i).ToList()).ToList();

        /// <summary>
        /// DestinationNodeName is declared separately on each rule class, so the engine is matched
        /// by type. Any engine that is not B to E is cast to F, and that cast throws for rule A.
        /// </summary>
        static string Target(GameRulesEngine rules)
        {
            switch (rules)
            {
                case GameRuleEngineB b: return b.DestinationNodeName;
                case GameRuleEngineC c: return c.DestinationNodeName;
                case GameRuleEngineD d: return d.DestinationNodeName;
                case GameRuleEngineE e: return e.DestinationNodeName;
                default: return ((GameRuleEngineF)rules).DestinationNodeName;
            }
        }

        /// <summary>
        /// Only C and D are supported here; any other engine makes the cast to GameRuleEngineD
        /// throw.
        /// </summary>
        static List<string> Pick(GameRulesEngine rules, List<List<string>> routes)
        {
            if (rules is GameRuleEngineC c) { c.PickRoute(routes); return c.RouteOfNodes; }
            var d = (GameRuleEngineD)rules;
            d.PickRoute(routes);
            return d.RouteOfNodes;
        }

        static GameRulesEngine Start(PlayRules rule, int seed = 1)
        {
            Random.InitState(seed);
            var rules = GameRulesEngine.CreateAndGet(rule);
            rules.Initialize(Destinations());
            return rules;
        }

        [Fact]
        public void RuleAFinishesOnAnyNodeButTheStart()
        {
            var destinations = Destinations();
            // Rule A is not seeded, so the start node may differ from run to run.
            var rules = GameRulesEngine.CreateAndGet(PlayRules.A);
            rules.Initialize(destinations);
            var start = rules.StartNodeName;

            Assert.Contains(start, destinations);
            // Initialize leaves the caller's list with all five entries.
            Assert.Equal(5, destinations.Count);
            // Ending on the start does not finish a round; ending on any other node does, and that
            // node becomes the next start.
            Assert.False(rules.IsFinishOfRound(start));
            var other = destinations.First(d => d != start);
            Assert.True(rules.IsFinishOfRound(other));
            Assert.Equal(other, rules.StartNodeName);
        }

        [Theory]
        [InlineData(PlayRules.B)]
        [InlineData(PlayRules.C)]
        [InlineData(PlayRules.D)]
        [InlineData(PlayRules.E)]
        [InlineData(PlayRules.F)]
        public void TargetsVisitEveryOtherDestinationOnceBeforeARefillAndNeverTheStart(PlayRules rule)
        {
            // Seeds 0 to 4 run 12 rounds each, which is enough to pass a refill of the targets.
            for (int seed = 0; seed < 5; seed++)
            {
                var rules = Start(rule, seed);
                var firstStart = rules.StartNodeName;
                var targets = new List<string>();
                for (int round = 0; round < 12; round++)
                {
                    var target = Target(rules);
                    Assert.NotEqual(rules.StartNodeName, target);
                    targets.Add(target);
                    // Reaching the target finishes the round and moves the start there before
                    // NextRound is called.
                    Assert.True(rules.IsFinishOfRound(target));
                    Assert.Equal(target, rules.StartNodeName);
                    rules.NextRound();
                }
                // The first four targets are exactly the four destinations other than the first
                // start, each used once.
                Assert.Equal(Destinations().Where(d => d != firstStart).OrderBy(d => d), targets.Take(4).OrderBy(d => d));
            }
        }

        [Theory]
        [InlineData(PlayRules.B)]
        [InlineData(PlayRules.E)]
        public void AWrongNodeDoesNotFinishAFixedTargetRound(PlayRules rule)
        {
            var rules = Start(rule);
            var start = rules.StartNodeName;
            var target = Target(rules);
            var wrong = Destinations().First(d => d != start && d != target);

            // A fixed target is kept: reaching another node changes neither the start nor the
            // target.
            Assert.False(rules.IsFinishOfRound(wrong));
            Assert.Equal(start, rules.StartNodeName);
            Assert.Equal(target, Target(rules));
        }

        [Fact]
        public void RuleFPutsAMissedTargetBackAndTakesTheReachedNodeOut()
        {
            for (int seed = 0; seed < 10; seed++)
            {
                var rules = Start(PlayRules.F, seed);
                var start = rules.StartNodeName;
                var missed = Target(rules);
                // The round is ended on a third node rather than on the target.
                var reached = Destinations().First(d => d != start && d != missed);

                Assert.True(rules.IsFinishOfRound(reached));
                Assert.Equal(reached, rules.StartNodeName);
                var next = new List<string>();
                for (int round = 0; round < 3; round++)
                {
                    rules.NextRound();
                    next.Add(Target(rules));
                    // Each later round is finished on its target so the start moves on. The next
                    // three targets are then exactly the destinations other than the first start
                    // and the node reached, so the missed target comes back.
                    rules.IsFinishOfRound(Target(rules));
                }
                var expected = Destinations().Where(d => d != start && d != reached).OrderBy(d => d);
                Assert.Equal(expected, next.OrderBy(d => d));
            }
        }

        [Fact]
        public void RuleFTakesTheFirstRouteAndKeepsItWhenNoneIsGiven()
        {
            var rules = (GameRuleEngineF)Start(PlayRules.F);
            var routes = Routes(4, 2, 3);

            // Rule F keeps the first route instance as it is, and an empty list leaves the route
            // already held.
            rules.PickRoute(routes);
            Assert.Same(routes[0], rules.RouteOfNodes);
            rules.PickRoute(new List<List<string>>());
            Assert.Same(routes[0], rules.RouteOfNodes);
        }

        [Theory]
        [InlineData(PlayRules.C, 7)]
        [InlineData(PlayRules.D, 6)]
        public void RoutesGrowFromShortestToMiddleToLongestWithTheRound(PlayRules rule, int longestFrom)
        {
            var rules = Start(rule);
            for (int round = 1; round <= longestFrom; round++)
            {
                // With route lengths 5, 4, 3 and 4, rounds 1 and 2 get the shortest route (3), the
                // following rounds the middle one (4), and round longestFrom onward the longest
                // (5). For rule C, round 7 gives 5.
                int expected = round < 3 ? 3 : round < longestFrom ? 4 : 5;
                Assert.Equal(expected, Pick(rules, Routes(5, 4, 3, 4)).Count);
                rules.NextRound();
            }

            // In round 3 a middle length is wanted, but only lengths 5 and 3 are given. One of the
            // given list instances must still come back; the check compares references.
            var middleRound = Start(rule);
            middleRound.NextRound();
            middleRound.NextRound();
            var noMiddle = Routes(5, 3);
            Assert.Contains(Pick(middleRound, noMiddle), noMiddle);
        }

        [Fact]
        public void RuleCHidesTheDestinationAndFinishesOnAnyNode()
        {
            var rules = (GameRuleEngineC)Start(PlayRules.C);
            rules.PickRoute(Routes(4));
            // SetQuestionmark replaces the last entry, the destination, with null.
            rules.SetQuestionmark();

            Assert.Equal(new[] { "n0", "n1", "n2", null }, rules.RouteOfNodes);
            var start = rules.StartNodeName;
            // With a hidden destination, even the start node finishes the round.
            Assert.True(rules.IsFinishOfRound(start));
        }

        [Fact]
        public void RuleDHidesANodeNextToAnEndEarlyAndADeeperOneLater()
        {
            var hidden = new Dictionary<string, HashSet<int>>();
            for (int seed = 0; seed < 40; seed++)
            {
                foreach (var (rounds, length) in new[] { (1, 6), (3, 6), (3, 4) })
                {
                    var rules = (GameRuleEngineD)Start(PlayRules.D, seed);
                    // The loop calls NextRound rounds-1 times, so the route is picked in round
                    // "rounds".
                    for (int r = 1; r < rounds; r++) rules.NextRound();
                    rules.PickRoute(Routes(length));
                    rules.SetQuestionmark();
                    var key = rounds + "/" + length;
                    if (!hidden.ContainsKey(key)) hidden[key] = new HashSet<int>();
                    hidden[key].Add(rules.RouteOfNodes.IndexOf(null));
                    // Exactly one entry is hidden, and its index is collected under a
                    // "round/length" key over 40 seeds.
                    Assert.Single(rules.RouteOfNodes, n => n == null);
                }
            }

            // Over 40 seeds, round 1 on six nodes hides only index 1 or 4, the nodes next to an
            // end. Round 3 hides 2 or 3 on six nodes and 1 or 2 on four.
            Assert.Equal(new[] { 1, 4 }, hidden["1/6"].OrderBy(i => i));
            Assert.Equal(new[] { 2, 3 }, hidden["3/6"].OrderBy(i => i));
            Assert.Equal(new[] { 1, 2 }, hidden["3/4"].OrderBy(i => i));
        }
    }
}
