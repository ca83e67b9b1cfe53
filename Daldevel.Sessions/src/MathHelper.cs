/*
 * Clamps int and float values into the range from min to max.
 */
namespace Daldevel.Sessions
{
    public static class MathHelper
    {
        /// <summary>
        /// NaN fails both comparisons, so it comes back unchanged.
        /// </summary>
        public static float Clamp(float value, float min, float max)
        {
            // max is tested first, so when min exceeds max the result depends on the value: with
            // min 10 and max 5, a value of 7 returns 5 and a value of 3 returns 10.
            if (value > max)
            {
                return max;
            }
            else if (value < min)
            {
                return min;
            }
            else return value;
        }
        public static int Clamp(int value, int min, int max)
        {
            if (value > max)
            {
                return max;
            }
            else if (value < min)
            {
                return min;
            }
            else return value;
        }
    }
}
