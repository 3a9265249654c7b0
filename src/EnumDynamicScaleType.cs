/*
 * Its only member is None (0), which is also the default value.
 */
namespace Dradavio
{
    public enum EnumDynamicScaleType
    {
        None
    }
}
