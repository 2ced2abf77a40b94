/*
 * Graph line thicknesses: Normal 1, Thick implicitly 2, Thicc 10.
 */
namespace LanreTra
{
    public enum GraphLineThickness
    {
        Normal = 1,
        Thick,
        Thicc = 10
    }
}
