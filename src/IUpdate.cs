namespace Dradavio
{
    /// <summary>
    /// Called every frame by GameDriver while registered (RegUpdate) and the game is not frozen.
    /// </summary>
    public interface IUpdate
    {
        void OnUpdate(float deltaTime);
    }
}
