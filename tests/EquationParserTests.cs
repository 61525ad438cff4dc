using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    /// <summary>
    /// The device definitions' equations (ClassEquationParser over the AleProjects parser), as
    /// ClassBitField uses them, on a project device of the test definitions.
    /// </summary>
    public class EquationParserTests : IDisposable
    {
        private const string MarginRampStep = "PMBUS:MARGIN_RAMP_STEP:MARGIN_RAMP_STEP";

        public void Dispose() => TestDevices.CloseProject();

        // VH1's OV limit: BinaryToEU "x * __VOUT_LSB", EUToBinary "x / __VOUT_LSB".
        [Fact]
        public void BinaryToEuAndEuToBinaryRoundTripAValue()
        {
            var dev = TestDevices.NewProject(TestDevices.Adm1266, 0x4A).Device[0];
            var bitField = ClassBitField.GetOrCreate(dev.GetPadRow("VH1"), ClassObjectProperty.OBJECTMAP_SUPPLY, ClassObjectProperty.SUPPLYRAIL_VOUT_OV_FAULT_LIMIT);

            string eu = bitField.GetBitFieldEuValue(12345);

            Assert.Equal(12345 * 0.000244140625, double.Parse(eu));
            Assert.Equal(12345, bitField.GetBitFieldBinaryValue(eu));
        }

        // A value typed into the pin settings is substituted into EUToBinary as the parser reads
        // it: 0.00001, not "1E-05". 0.00001 / 0.000244140625 = 0.04096, rounded down.
        [Fact]
        public void EuToBinaryOfASmallValueGivesWhatTheExpressionComputes()
        {
            var dev = TestDevices.NewProject(TestDevices.Adm1266, 0x4A).Device[0];
            var bitField = ClassBitField.GetOrCreate(dev.GetPadRow("VH1"), ClassObjectProperty.OBJECTMAP_SUPPLY, ClassObjectProperty.SUPPLYRAIL_VOUT_OV_FAULT_LIMIT);

            Assert.Equal(0, bitField.GetBitFieldBinaryValue("0.00001"));
        }

        // The pin settings' VH1 OV limit under a culture whose decimal separator is a comma: the
        // definition's __VOUT_LSB reads as written, and a typed value gives the same code with
        // either separator (3.3 / 0.000244140625 = 13516.8, rounded up).
        [Fact]
        public void ValueTypedUnderACommaCultureGivesItsCode()
        {
            var dev = TestDevices.NewProject(TestDevices.Adm1266, 0x4A).Device[0];
            var formatter = (BitFieldValueFormatter)ClassBitField.GetOrCreate(dev.GetPadRow("VH1"), ClassObjectProperty.OBJECTMAP_SUPPLY, ClassObjectProperty.SUPPLYRAIL_VOUT_OV_FAULT_LIMIT).ValueFormatterExpression.Value;
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("3.013", formatter.GetFormattedString(12345));
                Assert.Equal(13517, formatter.ConvertFrom(null, null, "3,3"));
                Assert.Equal(13517, formatter.ConvertFrom(null, null, "3.3"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // The ramp interval's Enabled is "PMBUS:MARGIN_RAMP_STEP:MARGIN_RAMP_STEP != 0".
        [Fact]
        public void EnabledConditionOverAnotherBitFieldTurnsTheFieldOnAndOff()
        {
            var prj = TestDevices.NewProject(TestDevices.Adm1266, 0x4A);
            var dev = prj.Device[0];
            var interval = ClassBitField.GetOrCreate(TestDevices.Adm1266.UIViewMap.First(m => m.ObjectProperty == "MARGIN_RAMP_INTERVAL"), dev);

            Assert.True(interval.IsUiViewMapEnable);
            prj.BitFieldSetting[dev.ID, MarginRampStep].VALUE = "0";
            Assert.False(interval.IsUiViewMapEnable);
        }

        [Fact]
        public void SyntaxErrorGivesNoValue()
        {
            var dev = TestDevices.NewProject(TestDevices.Adm1266, 0x4A).Device[0];

            Assert.Null(ClassEquationParser.Evaluate(dev, "(" + MarginRampStep + " + 1"));
            Assert.Null(ClassEquationParser.Evaluate(dev, MarginRampStep + " 2"));
        }

        // BinaryToEu and EuToBinary append ".0" to the value so that division is not integral.
        [Fact]
        public void IntegersStayIntegralUntilADoubleJoins()
        {
            var dev = TestDevices.NewProject(TestDevices.Adm1266, 0x4A).Device[0];

            Assert.Equal(3, ClassEquationParser.Evaluate(dev, "7 / 2"));
            Assert.Equal(3.5, ClassEquationParser.Evaluate(dev, "7.0 / 2"));
            Assert.Equal(-5.5, ClassEquationParser.Evaluate(dev, "-7.0 / 2 - " + MarginRampStep + " * 2"));
        }

        // A name ending in EUValue gives the enum entry's EU list; [ ] picks one value of it.
        [Fact]
        public void EnumEuValueListIsIndexed()
        {
            var dev = TestDevices.NewProject(TestDevices.Adm1266, 0x4A).Device[0];
            ClassStatic.DbWrapper.DsPrj.BitFieldSetting[dev.ID, "PMBUS:PDIO_CONFIG_PDIO1:PULL_UP"].VALUE = "1";

            Assert.Equal(2.0, ClassEquationParser.Evaluate(dev, "PMBUS:PDIO_CONFIG_PDIO1:PULL_UP.EUValue[0] * 2"));
        }
    }
}
