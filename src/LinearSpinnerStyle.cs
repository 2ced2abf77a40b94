/*
 * Four spinner styles, combining non-linear and hex-locked behaviour, numbered 0–3.
 */
namespace LanreTra
{
    public enum LinearSpinnerStyle
    {
        normal,
        nonLinear,
        hexLocked,
        nonLinearHexLocked
    }
}
