/*
 * Graded-route rule: Initialize sets a random start, a random destination and round 1; PickRoute
 * chooses a route by a length band for the round; SetQuestionmark blanks one inner node of it;
 * IsFinishOfRound accepts any reached node, removes it from the working copy and makes it the
 * start; NextRound raises the round and draws a new destination, refilling the copy minus the
 * start when it is empty.
 */
namespace ColoredCrossroads
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class GameRuleEngineD : GameRulesEngine
    {
        private List<string> _destinations; // Example: A, B, 1, 2, 3.
        private List<string> _destinationsCOPY;

        private List<string> _routeOfNodes;
        public List<string> RouteOfNodes { get { return _routeOfNodes; } }

        private string _destinationNode;
        public string DestinationNodeName { get { return _destinationNode; } }
        /// <summary>
        /// Round counter starting at 1; it picks the length band and, with the route length, where
        /// the blank goes.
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
        /// Expects at least one route. Example with lengths 3, 5, 5, 8: rounds 1 and 2 keep the
        /// 3-node route, rounds 3 to 5 keep the two 5-node routes lying strictly between shortest
        /// and longest, and round 6 on keeps the 8-node one.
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

            else if (_indexOfRound < 6)
            {
                routesForRound = (from x in routesAndCount
                                   where x.count > routesAndCount[0].count && x.count < routesAndCount[routesAndCount.Count - 1].count
                                   select x).ToList();
            }
            else
            {
                routesForRound = (from x in routesAndCount
                                   where x.count == routesAndCount[routesAndCount.Count - 1].count
                                   select x).ToList();
            }

            // An empty band, for example the middle one with only lengths 3 and 8, makes every
            // route a candidate.
            if (routesForRound.Count == 0)
                routesForRound = routesAndCount;

            var rand = Random.Range(0, routesForRound.Count);

            // Keeps the caller's list object, so SetQuestionmark alters it in place.
            _routeOfNodes = routesForRound[rand].route;
        }

        public void SetQuestionmark()
        {
            var index = 1;
            if (_indexOfRound < 3 || _routeOfNodes.Count < 5)
            {
                // Early rounds or routes under 5 nodes blank the second node or the one before
                // last with equal chance; a 4-node route gives index 1 or 2.
                index = UnityEngine.Random.Range(0, 2) == 1 ? 1 : _routeOfNodes.Count - 2;
            }
                
            else
            {
                // Otherwise the blank falls from the third node to the third from last: a 7-node
                // route gives Range(2, 5), so index 2, 3 or 4.
                index = UnityEngine.Random.Range(2, _routeOfNodes.Count - 2);
            }

            _routeOfNodes[index] = null;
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
