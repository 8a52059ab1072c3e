namespace Global
{
    /// <summary>
    /// The game's own seeded generator, apart from UnityEngine.Random. The same seed gives the same
    /// numbers on every machine, which multiplayer relies on. seed reads back the current state, so
    /// saving and restoring it rewinds the sequence.
    /// </summary>
    public static class Random
    {
        private static uint ms_nState = 12345;

        public static int seed
        {
            get { return unchecked((int)ms_nState); }
            set { ms_nState = unchecked((uint)value); }
        }

        private static uint Next()
        {
            unchecked
            {
                ms_nState = ms_nState * 1664525u + 1013904223u;
                uint n = ms_nState;
                n ^= n >> 16;
                n *= 0x7feb352du;
                n ^= n >> 15;
                n *= 0x846ca68bu;
                n ^= n >> 16;
                return n;
            }
        }

        /// <summary>
        /// A number from 0 to 1, 1 included.
        /// </summary>
        public static float value
        {
            get { return (Next() >> 8) / 16777215f; }
        }

        /// <summary>
        /// From fMin to fMax, both included.
        /// </summary>
        public static float Range(float fMin, float fMax)
        {
            return fMin + (fMax - fMin) * value;
        }

        /// <summary>
        /// From nMin to nMax - 1; nMin when the range is empty.
        /// </summary>
        public static int Range(int nMin, int nMax)
        {
            if (nMax <= nMin)
            {
                return nMin;
            }
            return (int)(nMin + (long)(Next() % (ulong)((long)nMax - nMin)));
        }
    }
}
