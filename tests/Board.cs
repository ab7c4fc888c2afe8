using System.Collections;
using System.Collections.Generic;

namespace ColoredCrossroads.Tests
{
    /// <summary>
    /// A tiny board in the level-config shape, read through MiniJSON as the game reads it.
    ///
    ///                     C2(2,2) ----- C3(4,2) -- i4 -- i5 -- D3(7,2)
    ///                      |     `-i3-.    |
    ///   D1(0,0) -- i1 -- C1(2,0) ----- D2(4,0)
    ///
    /// C1 and C3 share the symbol "red"; i1 routes through (1, 0.5); i4 has a footbridge, i5 a
    /// vertical bridge; both are owl ports. The road D2-i3-C2 is stored from D2.
    /// </summary>
    static class Board
    {
        const string Json = @"{
  ""destinations-nodes"": [
    {""name"": ""D1"", ""x"": 0, ""y"": 0, ""coulisse-name"": ""d1"", ""coulisse-name-prefix"": ""sun""},
    {""name"": ""D2"", ""x"": 4, ""y"": 0, ""coulisse-name"": ""d2"", ""coulisse-name-prefix"": ""moon""},
    {""name"": ""D3"", ""x"": 7, ""y"": 2, ""coulisse-name"": ""d3"", ""coulisse-name-prefix"": ""star""}],
  ""crossroads-nodes"": [
    {""name"": ""C1"", ""x"": 2, ""y"": 0, ""coulisse-name"": ""b1"", ""coulisse-name-prefix"": ""red""},
    {""name"": ""C2"", ""x"": 2, ""y"": 2, ""coulisse-name"": ""b2"", ""coulisse-name-prefix"": ""blue""},
    {""name"": ""C3"", ""x"": 4, ""y"": 2, ""coulisse-name"": ""b3"", ""coulisse-name-prefix"": ""red""}],
  ""insides-nodes"": [
    {""name"": ""i1"", ""x"": 1, ""y"": 0, ""route-middle-position"": {""x"": 1, ""y"": 0.5}},
    {""name"": ""i3"", ""x"": 3, ""y"": 1, ""route-middle-position"": {""x"": 3, ""y"": 1}},
    {""name"": ""i4"", ""x"": 5, ""y"": 2, ""route-middle-position"": {""x"": 5, ""y"": 2}, ""owl-port"": true, ""footbridge"": {""name"": ""fb""}},
    {""name"": ""i5"", ""x"": 6, ""y"": 2, ""route-middle-position"": {""x"": 6, ""y"": 2}, ""owl-port"": true, ""bridge-type"": ""pionowy""}],
  ""roads"": [[""D1"", ""i1"", ""C1""], [""C1"", ""D2""], [""C1"", ""C2""], [""D2"", ""i3"", ""C2""],
              [""C2"", ""C3""], [""C3"", ""D2""], [""C3"", ""i4"", ""i5"", ""D3""]]
}";

        public static IDictionary Config() => (IDictionary)MiniJSON.Json.Deserialize(Json);

        public static CCLogicEngine Logic()
        {
            var logic = new CCLogicEngine();
            logic.Initialize(Config());
            return logic;
        }

        public static CCRepreEngine Repre()
        {
            var repre = new CCRepreEngine();
            repre.Initialize(Config());
            return repre;
        }
    }
}
