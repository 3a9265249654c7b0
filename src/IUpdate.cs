namespace Dradavio
{
    // Called every frame by GameDriver while registered (RegUpdate) and the game is not frozen.
    public interface IUpdate
    {
        void OnUpdate(float deltaTime);
    }
}
