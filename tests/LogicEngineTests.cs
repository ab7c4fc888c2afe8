/*
 * Checks CCLogicEngine on the Board fixture map: routes found as simple paths, symmetric edges
 * with ordered neighbours, and how a list of candidate nodes resolves to one linked node.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ColoredCrossroads.Tests
{
    public class LogicEngineTests
    {
        readonly CCLogicEngine _logic = Board.Logic();

        [Fact]
        public void RoutesAreEverySimplePathOnceOnACyclicMap()
        {
            // Routes are joined into strings and sorted, so the comparison does not depend on the
            // order in which they are enumerated.
            var routes = _logic.GetAllRoutesAmong("D1", "D2").Select(r => string.Join(",", r)).OrderBy(r => r);

            Assert.Equal(new[] { "D1,C1,C2,C3,D2", "D1,C1,C2,D2", "D1,C1,D2" }, routes);
            Assert.Empty(_logic.GetAllRoutesAmong("D1", "i1"));
        }

        [Fact]
        public void EdgesJoinOnlyTheEndsOfARoadInBothDirections()
        {
            Assert.True(_logic.IsEdgeExists("D1", "C1"));
            Assert.True(_logic.IsEdgeExists("C2", "D2"));
            Assert.False(_logic.IsEdgeExists("D1", "i1"));
            Assert.False(_logic.IsEdgeExists("D1", "D2"));
            Assert.Equal(new[] { "D1", "D2", "C2" }, _logic.GetNeighbours("C1"));
            Assert.True(_logic.IsDestinationNode("D3"));
            Assert.False(_logic.IsDestinationNode("C3"));
        }

        [Fact]
        public void ASymbolLeadsToTheFirstLinkedNodeThatBearsIt()
        {
            var red = Board.Repre().GetAllNodesWithPrefixName("red");

            Assert.Equal(new[] { "C1", "C3" }, red);
            // D2 links to both C1 and C3, and the first red node in the list, C1, wins; D3 reaches
            // only C3, and gets null when no candidate is linked to it.
            Assert.Equal("C1", _logic.GetEndNodeNameIfPathExists("D2", red));
            Assert.Equal("C3", _logic.GetEndNodeNameIfPathExists("D3", red));
            Assert.Null(_logic.GetEndNodeNameIfPathExists("D3", new List<string> { "C1", "D2" }));
        }
    }
}
