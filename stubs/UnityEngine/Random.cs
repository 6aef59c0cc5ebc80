// Stand-in for UnityEngine.Random: a seeded generator, so that a run can be repeated.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _rng = new System.Random(0);

        public static void InitState(int seed) { _rng = new System.Random(seed); }

        public static int Range(int min, int max)
        {
            return min + (int)(_rng.NextDouble() * (max - min));
        }

        public static float Range(float min, float max)
        {
            return min + (float)_rng.NextDouble() * (max - min);
        }
    }
}
