/*
 * Decides when the owl flies. Each TryToFlyNow call counts one try: from the fourth try it flies
 * with chance 1 in 5, since Random.Range(1, 6) returns 1 to 5, and from the eleventh it always
 * flies. The answer stays true until FlyNextStep is set false, which also resets the count.
 */
using UnityEngine;

namespace ColoredCrossroads
{
    public class OwlFlyManager
    {
        private int _timesToTry;
        private bool _flyNextStep;

        public void Initialize()
        {
            _timesToTry = 0;
            _flyNextStep = false;
        }
        public bool TryToFlyNow()
        {
            ++_timesToTry;
            if (_timesToTry > 10 || (_timesToTry > 3 && Random.Range(1, 6) == 2))
                _flyNextStep = true;
            return _flyNextStep;
        }
        public bool FlyNextStep
        {
            set
            {
                _flyNextStep = value;
                if (!value)
                    _timesToTry = 0;
            }
        }
    }
}
