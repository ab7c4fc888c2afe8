/*
 * Rule that picks a route of graded length each round: Initialize sets a random start, a random
 * destination and round 1; PickRoute chooses among candidate routes by a length band for the
 * current round; SetQuestionmark blanks the chosen route's last node; IsFinishOfRound accepts any
 * reached node, removes it from the working copy and makes it the start; NextRound raises the
 * round and draws a new destination, refilling the copy minus the start when it is empty.
 */
namespace ColoredCrossroads
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class GameRuleEngineC : GameRulesEngine
    {
        private List<string> _destinations; // Example: A, B, 1, 2, 3.
        private List<string> _destinationsCOPY;

        private List<string> _routeOfNodes;
        public List<string> RouteOfNodes { get { return _routeOfNodes; } }

        private string _destinationNode;
        public string DestinationNodeName { get { return _destinationNode; } }
        /// <summary>
        /// Round counter, 1 after Initialize and raised by each NextRound; it selects the length
        /// band in PickRoute.
        /// </summary>
        private int _indexOfRound;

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
            _destinationNode = _destinationsCOPY.GetRandom();
            _indexOfRound = 1;
        }

        /// <summary>
        /// Expects at least one route, since the first and last sorted entries set the bands.
        /// Example with lengths 3, 4, 4, 6: rounds 1 and 2 keep the 3-node route, rounds 3 to 6
        /// keep both 4-node routes lying strictly between shortest and longest, and later rounds
        /// keep the 6-node one; Random.Range, with an exclusive upper bound, then picks among them.
        /// </summary>
        public void PickRoute(IEnumerable<List<string>> routes) 
        {
            var routesAndCount = new List<RouteAndCount>();
            foreach (var route in routes)
            {
                RouteAndCount routeAndCount;
                routeAndCount.route = route;
                routeAndCount.count = route.Count;

                routesAndCount.Add(routeAndCount);
            }

            routesAndCount = (from x in routesAndCount
                              orderby x.count
                              select x).ToList();

            var routesForRound = new List<RouteAndCount>();
            if (_indexOfRound < 3)
            {
                routesForRound = (from x in routesAndCount
                                   where x.count == routesAndCount[0].count
                                   select x).ToList();
            }
                
            else if (_indexOfRound < 7)
            {
                routesForRound = (from x in routesAndCount
                                   where x.count > routesAndCount[0].count && x.count < routesAndCount[routesAndCount.Count - 1].count
                                   select x).ToList();
            }
            else {
                routesForRound = (from x in routesAndCount
                                   where x.count == routesAndCount[routesAndCount.Count - 1].count
                                   select x).ToList();
            }

            // An empty band, such as the middle band when routes have only two lengths, falls back
            // to all routes.
            if (routesForRound.Count == 0)
                routesForRound = routesAndCount;

            var rand = Random.Range(0, routesForRound.Count);

            // Keeps the caller's list object itself, so SetQuestionmark's change is seen through
            // both.
            _routeOfNodes = routesForRound[rand].route;
        }

        /// <summary>
        /// PickRoute must have set a non-empty route first; its last entry becomes null.
        /// </summary>
        public void SetQuestionmark()
        {
            _routeOfNodes[_routeOfNodes.Count - 1] = null;
        }

        public override void NextRound()
        {
            _indexOfRound++;
            if (_destinationsCOPY.Count == 0)
            {
                _destinationsCOPY = MakeCopyOfDestinations();
                _destinationsCOPY.Remove(_startNodeName);
            }

            _destinationNode = _destinationsCOPY.GetRandom();
        }
        public override bool IsFinishOfRound(string destinationNodeName)
        {
            _destinationsCOPY.Remove(destinationNodeName);
            _startNodeName = destinationNodeName;
            return true;
        }

        struct RouteAndCount
        {
            public List<string> route;
            public int count;
        }
    }

}
