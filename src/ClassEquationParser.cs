using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using AleProjects.AleLexer.AleParser;

namespace Super_Sequencer_Designer
{
    public class ClassEquationParser
    {
        public static readonly string VarSeperator = ":"; //.msi.pu:off
        private const string EnumValueSeperator = ",";
        private const string ParameterPrefix = "__";
        private const string ReferenceJoin = "。"; // "。"
        private const string EUValue = "EUValue";

        public interface ISyntaxXmlFileHolder
        {
            ClassDutCommon.SyntaxRuleType SyntaxType { get; }
            string SyntaxXml { get; }
        }

        private static AleExpressionParser parser = new AleExpressionParser();

        static ClassEquationParser()
        {
            // Per the call's own comment: 2 extra operator levels, ':' for the qualifier and then
            // '.' for the bit field.
            parser.InitOperations(2, true, true); // var ':' for qualifier, then var '.' for bitfield
        }

        public static Object Evaluate(DataSetPrj.DeviceRow projDevRow, String equation, Dictionary<String, Object> namedArgs = null)
        {
            Exception exception = null; //pass exception by ref
            
            // The parser treats ':' as an operator, so qualified names like a:b are rewritten with
            // a join character before parsing and changed back inside the callback.
            equation = equation.Replace(VarSeperator, ReferenceJoin);
            parser.Text = equation;
            AleTerm term = parser.Parse(null);
            if (term == null) // when there are parameter with syntax error!
            {
                Log.Error("Equation {0} is incorrect!", equation);
                return null;
            }
            AleTermResult result;
            // The callback resolves each identifier: indexed list items, object properties, "__"
            // parameters (their default value), named arguments, and otherwise a project bit
            // field. Errors are captured, not thrown, and rethrown after evaluation.
            term.Evaluate(out result, (t, e) =>
                {
                    try
                    {
                        var name = (e.Name == null) ? null : e.Name.Replace(ReferenceJoin, VarSeperator);
                        if (e.Instance != null)
                        {
                            IList list = e.Instance as IList;
                            if (list != null)
                            {
                                // The index parts are joined as text, so indexes [1][2] become
                                // index 12, not a two-dimensional lookup.
                                Int32 index = Int32.Parse(String.Join(String.Empty, e.Indexes.Select((r) => r.ToString()).ToArray()));
                                e.Result = list[index];
                            }
                            else
                            {
                                e.Result = e.Instance.GetType().GetProperty(e.Name).GetValue(e.Instance, null);
                            }
                        }
                        else if (e.Name.StartsWith(ParameterPrefix))
                        {
                            // this is parameter in dev => replace with parameter.defaultValue
                            string paramName = name.Replace(ParameterPrefix, String.Empty);
                            e.Result = Double.Parse(
                                projDevRow.DataSetDevice.Parameter.First((r) => r.Name == paramName).DefaultValue, CultureInfo.InvariantCulture);
                        }
                        else if ((namedArgs != null) && (namedArgs.ContainsKey(e.Name)))
                        {
                            e.Result = namedArgs[e.Name];
                        }
                        else //should be bitfield so far?
                        {
                            string bitFieldFullName = name;
                            if (name.EndsWith(EUValue))
                            {
                                // Removes "EUValue" plus one more character, the separator before
                                // it. For example, "x.yEUValue" gives "x.y".
                                bitFieldFullName = name.Substring(0, name.Length - EUValue.Length - 1);
                            }
                            DataSetPrj prj = ((DataSetPrj)projDevRow.Table.DataSet);
                            string bitFieldValueStr = prj.BitFieldSetting[projDevRow.ID, bitFieldFullName].VALUE;
                            double bitFieldValue;
                            if (!double.TryParse(bitFieldValueStr, out bitFieldValue))
                            {
                                // A value that does not parse is recorded as an error, but
                                // evaluation goes on with 0. The error is still thrown afterwards
                                // unless a later failure overwrites it.
                                exception = new ArgumentException("Bit field " + name + " value should be int!");
                            }
                            int bitFieldValueInt = (int)bitFieldValue;

                            if (name.EndsWith(EUValue))
                            {
                                var enumDesc = projDevRow.DataSetDevice.EnumElement.FirstOrDefault((r) => (r.BitFieldFullName == bitFieldFullName && r.Value == bitFieldValueStr));
                                if (enumDesc != null)
                                {
                                    var euValues = enumDesc.EUValue.Split(new[] { EnumValueSeperator }, StringSplitOptions.RemoveEmptyEntries);
                                    // An EU value name returns a double array from the
                                    // comma-separated EUValue text of the enum entry, not a
                                    // scalar.
                                    e.Result = euValues.Select((r) => Double.Parse(r, CultureInfo.InvariantCulture)).ToArray();
                                }
                                else
                                {
                                    throw new Exception("Failed to process equation: " + equation + ", Enum value:" + bitFieldValueStr + " is not found.");
                                }
                            }
                            else
                            {
                                e.Result = bitFieldValueInt;
                            }
                        }
                    }
                    catch (Exception ex)
                    {    
                        exception = ex;
                    }
                }, null);
            
            // not sure how to return exception in anonymous function.
            if (exception != null)
            {
                // Only the last captured error is thrown; earlier ones are lost.
                throw exception;
            }

            // should not be null!
            if (result.Value == null)
            {
                throw new Exception("fatal error to process equation: " + equation);
            }

            return result.Value;
        }
    }
}
