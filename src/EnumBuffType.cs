/*
 * Two buff kinds, Gain (0) and Abnormal (1); Gain is default.
 */
namespace Dradavio
{
    public enum EnumBuffType
    {
        Gain,
        Abnormal
    }
}
