using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Members of the application settings dataset that its schema (DataSetAppSettings.xsd)
    /// cannot generate.
    /// </summary>
    public partial class DataSetAppSettings
    {
        public partial class AppSettingsRow
        {
            /// <summary>
            /// The I2C addresses selected for scanning. ScanAddresses holds them as two-digit hex
            /// numbers separated by commas, for example "40,41,42". Content in any other form (an
            /// older one) throws a FormatException.
            /// </summary>
            public List<int> GetScanAddresses()
            {
                return ScanAddresses.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => int.Parse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture)).ToList();
            }

            public void SetScanAddresses(IEnumerable<int> addresses)
            {
                ScanAddresses = string.Join(",", addresses.Select(a => a.ToString("X2")));
            }
        }
    }
}
