/*
 * A single compile-time constant holding the build version string.
 */
namespace Dradavio
{
    public static class GameVersion
    {
        public const string BuildVer = "1.0.0";
    }
}
