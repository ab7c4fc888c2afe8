/*
 * Turns frame deltas into discrete ticks at a set rate. Initialization (6 per second) or the
 * TicksPerSecond setter must run first, as both reset the counters.
 */
using System;

namespace ColoredCrossroads
{
    public class Timer
    {
        private int _ticksPerSecond;
        private int _currentTime;
        private float _floatTime;

        public void Initialization()
        {
            _currentTime = 0;
            _floatTime = 0;
            _ticksPerSecond = 6;
        }

        public int TicksPerSecond
        {
            set
            {
                _currentTime = 0;
                _floatTime = 0;
                _ticksPerSecond = value;
            }
        }

        /// <summary>
        /// At most one tick per call. At 6 per second, 0.1 s gives 0.6, truncated to 0, so false;
        /// 0.2 s gives 1.2, truncated to 1, which differs from 0, so true. Ticks skipped by a long
        /// frame come out on later calls.
        /// </summary>
        public bool Tick(float deltaTime)
        {
            _floatTime += deltaTime;
            if ((int)Math.Truncate(_floatTime * _ticksPerSecond) != _currentTime)
            {
                _currentTime++;
                return true;
            }
            return false;
        }
    }

}
