/*
 * Contract for objects advanced on each tick by an elapsed float time.
 */
namespace Dradavio
{
    public interface IUpdateNode
    {
        void UpDate(float deltaTime);
    }
}
