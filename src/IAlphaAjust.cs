namespace Dradavio
{
    // An effect whose tint follows the effect-alpha setting (UIUtils.GetAlpha).
    public interface IAlphaAjust
    {
        void SetAlphaEffect();
    }
}
