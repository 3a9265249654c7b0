/*
 * Exposes a readable and writable EnumDynamicScaleType value on implementers.
 */
namespace Dradavio
{
    public interface IDynamicChangeRangeScale
    {
        EnumDynamicScaleType EnumDynamicScaleType { get; set; }
    }
}
