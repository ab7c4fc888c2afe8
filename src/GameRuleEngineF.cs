/*
 * Rule that accepts any stop: it draws a start and a destination like the fixed-target rule, but
 * IsFinishOfRound always finishes the round and makes the reached node the start; when that node
 * is not the destination, the destination goes back into the working copy and the reached node is
 * taken out. PickRoute keeps only the first route offered, and the round counter starts at 1 and
 * rises with each NextRound.
 */
namespace ColoredCrossroads
{
    using System.Collections.Generic;
    using UnityEngine;

    public class GameRuleEngineF : GameRulesEngine
    {
        private List<string> _destinations; // Example: A, B, 1, 2, 3.
        private List<string> _destinationsCOPY;

        private List<string> _routeOfNodes;
        public List<string> RouteOfNodes { get { return _routeOfNodes; } }

        private string _destinationNode;
        public string DestinationNodeName { get { return _destinationNode; } }
        private int _indexOfRound;

        /// <summary>
        /// An empty sequence leaves the previous route in place.
        /// </summary>
        public void PickRoute(IEnumerable<List<string>> routes) 
        {
            foreach (var route in routes)
            {
                _routeOfNodes = route;
                break;
            }
        }

        private List<string> MakeCopyOfDestinations()
        {
            var rv = new List<string>();
            foreach (var dest in this._destinations)
            {
                rv.Add(dest);
            }

            return rv;
        }


        public override void Initialize(List<string> destinations)
        {
            _destinations = destinations;
            _destinationsCOPY = MakeCopyOfDestinations();

            _startNodeName = _destinationsCOPY.PopRandom();
            _destinationNode = _destinationsCOPY.PopRandom();
            _indexOfRound = 1;
        }

        /// <summary>
        /// Same draws as Initialize, but the round counter is not reset, so the count carries over.
        /// </summary>
        public void ReInitialize(List<string> destinations)
        {
            _destinations = destinations;
            _destinationsCOPY = MakeCopyOfDestinations();

            _startNodeName = _destinationsCOPY.PopRandom();
            _destinationNode = _destinationsCOPY.PopRandom();
        }


        public override void NextRound()
        {
            _indexOfRound++;
            if (_destinationsCOPY.Count == 0)
            {
                _destinationsCOPY = MakeCopyOfDestinations();
                _destinationsCOPY.Remove(_startNodeName);
            }

            _destinationNode = _destinationsCOPY.PopRandom();
        }
        /// <summary>
        /// Example: destination 2 but the player stops at B; 2 is added back to the copy and B is
        /// removed, so 2 can be drawn again while B is no longer in the copy.
        /// </summary>
        public override bool IsFinishOfRound(string destinationNodeName)
        {
            _startNodeName = destinationNodeName;
            if (_destinationNode != destinationNodeName)
            {
                _destinationsCOPY.Add(_destinationNode);
                _destinationsCOPY.Remove(destinationNodeName);
            }
            return true;
        }
    }

}
