/*
 * Linear interpolation by step/totalSteps, with both branches giving the same line. E.g. begin 10,
 * end 0, step 1, totalSteps 4 gives 10*3/4+0 = 7.5.
 */
namespace FENLAVIK.Util.Mathematics
{
    public class Utils
    {
        public static float Interpolate(float begin, float end, float step, float totalSteps)
        {
            if (begin < end)
            {
                return ((end - begin) * (step / totalSteps)) + begin;
            }
            else
            {
                return (((begin - end) * (totalSteps - step)) / totalSteps) + end;
            }
        }
    }
}
