/*
 * Rule with a fixed target each round: Initialize draws a start and a destination from a private
 * copy of the destinations, NextRound draws the next destination, and IsFinishOfRound finishes a
 * round only when the reached node equals that destination, which then becomes the start. When the
 * copy is empty, NextRound refills it from the full list minus the current start, so a refill does
 * not offer the node the player stands on.
 */
namespace ColoredCrossroads
{
    using System.Collections.Generic;
    using UnityEngine;

    public class GameRuleEngineE : GameRulesEngine
    {
        private List<string> _destinations; // Example: A, B, 1, 2, 3.
        private List<string> _destinationsCOPY;
        private string _destinationNode;
        public string DestinationNodeName { get { return _destinationNode; } }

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
        }

        public override void NextRound()
        {
            if (_destinationsCOPY.Count == 0)
            {
                _destinationsCOPY = MakeCopyOfDestinations();
                _destinationsCOPY.Remove(_startNodeName);
            }

            _destinationNode = _destinationsCOPY.PopRandom();
        }
        /// <summary>
        /// Initialize must run first, since it sets the destination compared here.
        /// </summary>
        public override bool IsFinishOfRound(string destinationNodeName)
        {
            if (_destinationNode == destinationNodeName)
            {
                _startNodeName = destinationNodeName;
                return true;
            }
            else
                return false;
        }
    }
}
