namespace Dradavio
{
    /// <summary>
    /// An effect whose tint follows the effect-alpha setting (UIUtils.GetAlpha).
    /// </summary>
    public interface IAlphaAjust
    {
        void SetAlphaEffect();
    }
}
