using System;
using System.Globalization;
using System.IO;
using LanreTra;
using LanreTra.ProductData;
using Xunit;

// Tests share AppData.Instance and the simulated ESC, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanreTra.Tests
{
    /// <summary>
    /// The JSON tree that every product-data parser and the graph viewer's settings file read, the
    /// firmware-code store built on it, and the string and version lookups of the shipped data.
    /// </summary>
    [Collection("AppData")]
    public class ProductDataTests
    {
        [Fact]
        public void JsonValue_WrittenTreeReadsBackWithScalarsAsStrings()
        {
            JsonValue root = JsonValue.ReadStringToJsonValue("{\"RV\":{\"rv1\":{\"t\":\"10\",\"d\":\"2020\"}},\"n\":5,\"ok\":true}");

            JsonValue again = JsonValue.ReadStringToJsonValue(root.OutputToString(false));

            Assert.Equal("10", again.GetSubValue("RV").GetSubValue("rv1").GetSubValue("t").Value);
            Assert.Equal("5", again.GetSubValue("n").Value);
            // A JSON true is kept as "True", which the "1" flags of the parsers do not accept.
            Assert.Equal("True", again.GetSubValue("ok").Value);
            Assert.Null(again.GetSubValue("missing"));
        }

        [Fact]
        public void JsonValue_ArraysAndQuotedTextReadBackUnchanged()
        {
            string json = "{\"a\":[\"x\",{\"b\":\"1\"}],\"s\":\"say \\\"hi\\\" \\\\ \\n\"}";

            JsonValue root = JsonValue.ReadStringToJsonValue(json);

            Assert.Equal(json, root.OutputToString(false));
            Assert.Equal("say \"hi\" \\ \n", JsonValue.ReadStringToJsonValue(root.OutputToString(false)).GetSubValue("s").Value);
        }

        [Fact]
        public void JsonValue_NumberIsWrittenWithADecimalPointUnderACommaCulture()
        {
            JsonValue root = new JsonValue();
            root.AddSubValue(new JsonValue { Name = "n", Value = "1.5", DataType = JsonValue.DataTypes.NUM });
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("{\"n\":1.5}", root.OutputToString(false));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FirmwareCodeManager_FindsCodesByKeyAndVersionAndLaterEntriesReplaceEarlier()
        {
            JsonValue head = JsonValue.ReadStringToJsonValue(
                "{\"FWC\":{\"FW1\":{\"k\":\"1\",\"fwk\":\"A\",\"dslv\":\"LT100\",\"dslc\":\"old\"}," +
                "\"FW2\":{\"k\":\"2\",\"fwk\":\"A\",\"dslv\":\"LT101\",\"dslc\":\"new\"}}}");

            FirmwareCodeManager manager = new FirmwareCodeManager(head);

            Assert.Equal("new", manager.GetCodeForFwKey("A").DslCode);
            Assert.True(manager.ContainsVerion("LT101"));
            Assert.Null(manager.GetCodeForFwKey("B"));

            Assert.True(manager.DeleteCodeForFwKey("A"));
            Assert.False(manager.ContainsVerion("LT101"));
            Assert.False(manager.DeleteCodeForFwKey("A"));
        }

        [Fact]
        public void FirmwareCodeManager_JsonOutputReadsBackIntoANewManager()
        {
            JsonValue head = JsonValue.ReadStringToJsonValue("{\"FWC\":{\"FW7\":{\"k\":\"7\",\"fwk\":\"K\",\"fmt\":\"2\",\"dslv\":\"LT200\"}}}");
            FirmwareCodeManager manager = new FirmwareCodeManager(head);

            FirmwareCodeManager copy = new FirmwareCodeManager(JsonValue.ReadStringToJsonValue(manager.GetJson().OutputToString(false)));

            FirmwareCode code = copy.GetCodeForVersion("LT200");
            Assert.Equal(7, code.Key);
            Assert.Equal(2, code.Format);
        }

        [Fact]
        public void MultiLang_EnglishLookupIgnoresTheCurrentLanguage()
        {
            AppData data = new AppData(Path.Combine(AppContext.BaseDirectory, "Data"));
            data.CurrentLanguage = data.MultiLang.GetLanguageFromCode("de");

            Assert.Equal("Custom", data.MultiLang.GetEnStringByID("Custom"));
        }

        [Fact]
        public void FirmwareManager_DemoVersionIsTheHighestCustomerVersion()
        {
            AppData data = new AppData(Path.Combine(AppContext.BaseDirectory, "Data"));
            JsonValue versions = JsonValue.ReadStringToJsonValue(
                "{\"SX1\":{\"v\":\"XT101\",\"cv\":\"v1.25\"},\"SX2\":{\"v\":\"XT102\",\"cv\":\"v2.0\"}}");
            foreach (JsonValue version in versions.SubValues)
            {
                new FirmwareVersion(version, null);
            }

            Assert.Equal("XT102", data.FirmwareManager.GetDemoVersion("XT").VersionNumber);
        }

        [Fact]
        public void GraphViewerSettings_EveryColourIsWrittenAndReadBack()
        {
            GraphViewerSettings settings = new GraphViewerSettings(new JsonValue());
            settings.CurrentColor = System.Drawing.Color.Gold;
            settings.BecVoltageColor = System.Drawing.Color.Olive;
            settings.VoltageColor = System.Drawing.Color.Aqua;

            GraphViewerSettings again = new GraphViewerSettings(JsonValue.ReadStringToJsonValue(settings.GetOutput().OutputToString(false)));

            Assert.Equal(System.Drawing.Color.Gold.ToArgb(), again.CurrentColor.ToArgb());
            Assert.Equal(System.Drawing.Color.Olive.ToArgb(), again.BecVoltageColor.ToArgb());
            Assert.Equal(System.Drawing.Color.Aqua.ToArgb(), again.VoltageColor.ToArgb());
        }
    }
}
