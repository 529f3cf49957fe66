/*
 * Linearly interpolates from begin toward end, as the fraction step/totalSteps of the way, for
 * both rising and falling ranges.
 */
namespace FENLAVIK.Mathematics
{
    public class Utils
    {
        public static float Interpolate(float begin, float end, float step, float totalSteps)
        {
            if (begin < end)
            {
                return (end - begin) * (step / totalSteps) + begin;
            }
            return (begin - end) * (totalSteps - step) / totalSteps + end;
        }
    }
}
