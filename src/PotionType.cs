/*
 * Two potion kinds; Red, listed first, is the default zero value.
 */
namespace Dradavio
{
    public enum PotionType
    {
        Red,
        Blue
    }
}
