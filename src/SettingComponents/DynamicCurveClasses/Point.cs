/*
 * Curve point kinds (Linear 0, Curve 1, None 9) and four interpolation types.
 */
namespace LanreTra.SettingComponents.DynamicCurveClasses
{
    public enum PointType
    {
        Linear, Curve, None = 9
    }
    public enum InterpolationTypes
    {
        NONE, LINEAR, SPLINE, EXPONENTIAL
    }
}
