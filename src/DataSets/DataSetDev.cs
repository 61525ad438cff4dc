using System.Collections.Generic;
using System.Linq;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Members of the device definition dataset that its schema (DataSetDev.xsd) cannot generate.
    /// </summary>
    public partial class DataSetDev
    {
        /// <summary>
        /// Chip model of this definition, from Properties.Name; Unknown for any other name.
        /// </summary>
        public DeviceType DeviceType
        {
            get
            {
                string name = Properties.First().Name;
                if (name == DeviceType.ADM1260.ToString()) { return DeviceType.ADM1260; }
                if (name == DeviceType.ADM1266.ToString()) { return DeviceType.ADM1266; }
                return DeviceType.Unknown;
            }
        }

        public partial class BitFieldRow
        {
            /// <summary>
            /// The enum elements of this bit field, or null when it has none (its value is then
            /// free, not a choice).
            /// </summary>
            public EnumElementRow[] EnumElementRows
            {
                get
                {
                    EnumElementRow[] rows = GetEnumElementRows();
                    return rows.Length > 0 ? rows : null;
                }
            }
        }

        public partial class UIViewMapDataTable
        {
            /// <summary>
            /// View map rows of an object map and property; with a pad, only the rows mapped to
            /// that pad.
            /// </summary>
            public IEnumerable<UIViewMapRow> FindAll(string objectMap, ClassObjectProperty property, PadRow pad = null)
            {
                return this.Where(r => r.ObjectMap == objectMap && r.ObjectProperty == property.Name && (pad == null || r.PadMap == pad.Name));
            }
        }
    }
}
