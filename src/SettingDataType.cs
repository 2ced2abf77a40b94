/*
 * Setting data types: four byte-based ones 0–3, then Multibyte 100, SeparateBytes 150.
 */
namespace LanreTra
{
    public enum SettingDataType
    {
        Byte,
        CygnalShort,
        CygnalInt,
        CygnalFloat,
        Multibyte = 100,
        SeparateBytes = 150
    }
}
