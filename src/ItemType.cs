/*
 * Item kinds; the only value defined is NULL.
 */
namespace Dradavio
{
    public enum ItemType
    {
        NULL
    }
}
