/*
 * Kind of a level's map: Train levels refill training dummies in place of enemy waves.
 */
namespace Dradavio
{
    public enum MapMode
    {
        Normal,
        Train,
    }
}
