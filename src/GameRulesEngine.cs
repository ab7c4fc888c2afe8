/*
 * Base of the rule engines: CreateAndGet maps each PlayRules value to its engine class and returns
 * null for any other value, and the shared _startNodeName holds the node a round starts from,
 * readable and writable through StartNodeName.
 */
namespace ColoredCrossroads
{
    using System.Collections.Generic;

    public class GameRulesEngine
    {
        protected string _startNodeName;

        public static GameRulesEngine CreateAndGet(PlayRules playRule)
        {
            switch (playRule)
            {
                case PlayRules.A:
                    return new GameRuleEngineA();
                case PlayRules.B:
                    return new GameRuleEngineB();
                case PlayRules.C:
                    return new GameRuleEngineC();
                case PlayRules.D:
                    return new GameRuleEngineD();
                case PlayRules.E:
                    return new GameRuleEngineE();
                case PlayRules.F:
                    return new GameRuleEngineF();
                default:
                    return null;
            }
        }
        

        public string StartNodeName { get { return _startNodeName; } set { _startNodeName = value; } }

        /// <summary>
        /// Defaults do nothing and IsFinishOfRound never finishes a round, so an engine that
        /// overrides nothing never advances.
        /// </summary>
        public virtual void Initialize(List<string> destinations) {}
        public virtual void NextRound() { }
        public virtual bool IsFinishOfRound(string destinationNodeName) { return false; }
    } 
}
