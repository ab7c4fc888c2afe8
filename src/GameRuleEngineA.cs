/*
 * Rule for free movement: Initialize picks a random start node from a private copy of the
 * destinations, and IsFinishOfRound counts a move to any node other than the current start as a
 * finished round and makes that node the new start.
 */
namespace ColoredCrossroads
{
    using System.Collections.Generic;
    using UnityEngine;

    public class GameRuleEngineA : GameRulesEngine
    {
        private List<string> _destinations; // Example: A, B, C, D, 1, 2, 3, 4.
        private List<string> _destinationsCOPY;


        /// <summary>
        /// Builds a new list with the same entries, so work on the copy leaves _destinations
        /// untouched.
        /// </summary>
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
        }
        public override void NextRound()
        {
            // Not neccessary
        }
        public override bool IsFinishOfRound(string destinationNodeName)
        {
            // Staying on, or returning to, the start node does not finish a round and keeps the
            // start unchanged.
            if (destinationNodeName == _startNodeName)
                return false;

            _startNodeName = destinationNodeName;

            return true;
        }

    }
}
