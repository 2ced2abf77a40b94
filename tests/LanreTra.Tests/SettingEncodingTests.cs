using System.Collections.Generic;
using LanreTra;
using LanreTra.ProductData;
using LanreTra.SettingComponents;
using Xunit;

namespace LanreTra.Tests
{
    /// <summary>
    /// The two sets of value encoders: SettingComponent's (what the setting controls write and
    /// read: Int is 4 bytes, decoders give 0 out of range) and ControllerSetting's own (Int is 2
    /// bytes, Long 4 bytes and signed), and the memory addresses a setting takes per data type.
    /// </summary>
    public class SettingEncodingTests
    {
        [Fact]
        public void SettingComponent_EncodersRoundTripInBothByteOrders()
        {
            Assert.Equal(new byte[] { 0x34 }, SettingComponent.ToCygnalByte(0x1234));
            Assert.Equal(0x34, SettingComponent.FromCygnalByte(new byte[] { 0, 0x34 }, 1));

            byte[] shortBe = SettingComponent.ToCygnalShort(0x1234);
            byte[] shortLe = SettingComponent.ToCygnalShort(0x1234, false);
            Assert.Equal(new byte[] { 0x12, 0x34 }, shortBe);
            Assert.Equal(new byte[] { 0x34, 0x12 }, shortLe);
            Assert.Equal(0x1234, SettingComponent.FromCygnalShort(shortBe, 0));
            Assert.Equal(0x1234, SettingComponent.FromCygnalShort(shortLe, 0, false));

            byte[] intBe = SettingComponent.ToCygnalInt(0x12345678);
            byte[] intLe = SettingComponent.ToCygnalInt(0x12345678, false);
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, intBe);
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12 }, intLe);
            Assert.Equal(0x12345678L, SettingComponent.FromCygnalInt(intBe, 0));
            Assert.Equal(0x12345678L, SettingComponent.FromCygnalInt(intLe, 0, false));
        }

        [Fact]
        public void SettingComponent_DecodersGiveZeroOutOfRangeAndIntStaysUnsigned()
        {
            byte[] data = { 0xFF, 0x00, 0x00, 0x00 };

            Assert.Equal(0, SettingComponent.FromCygnalShort(data, 3));
            Assert.Equal(0L, SettingComponent.FromCygnalInt(data, 1));
            Assert.Equal(4278190080L, SettingComponent.FromCygnalInt(data, 0));
            Assert.Equal(new byte[] { 0x23, 0x45 }, SettingComponent.ToCygnalShort(0x12345));
        }

        [Fact]
        public void ControllerSetting_OwnIntIsTwoBytesAndLongIsSigned()
        {
            Assert.Equal(new byte[] { 0x56, 0x78 }, ControllerSetting.ToCygnalInt(0x12345678));
            Assert.Equal(0x1234, ControllerSetting.FromCygnalInt(new byte[] { 0x12, 0x34 }, 0));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, ControllerSetting.ToCygnalLong(0x01020304));
            Assert.Equal(0x01020304, ControllerSetting.FromCygnalLong(new byte[] { 1, 2, 3, 4 }, 0));
            Assert.Equal(-1, ControllerSetting.FromCygnalLong(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, 0));
        }

        [Fact]
        public void ControllerSetting_MemoryAddressListFollowsDataTypeAndCurveType()
        {
            Assert.Equal(new List<int> { 20 }, Setting("\"DT\":\"0\"").MemoryAddressList);
            Assert.Equal(new List<int> { 20, 21 }, Setting("\"DT\":\"1\"").MemoryAddressList);
            Assert.Equal(new List<int> { 20, 21, 22 }, Setting("\"DT\":\"100\",\"Z\":\"3\"").MemoryAddressList);
            // SeparateBytes: one extra address per byte of Z, low byte first, bit 7 dropped.
            Assert.Equal(new List<int> { 20, 5, 10 }, Setting("\"DT\":\"150\",\"Z\":\"" + 0x0A85 + "\"").MemoryAddressList);

            ControllerSetting curve = Setting("\"T\":\"536\",\"DT\":\"1\",\"Z\":\"4\"");
            Assert.Equal(new List<int> { 20, 21, 22, 23 }, curve.MemoryAddressList);
            Assert.Equal(24, curve.MaxAddress);
        }

        /// <summary>
        /// A setting "S1" at address 20 with the given extra JSON members (no title, so no string
        /// table is needed).
        /// </summary>
        private static ControllerSetting Setting(string members)
        {
            JsonValue root = JsonValue.ReadStringToJsonValue("{\"S1\":{\"A\":\"20\"," + members + "}}");
            return new ControllerSetting(root.SubValues[0]);
        }
    }
}
