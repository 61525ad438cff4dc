using System;
using Xunit;

namespace Super_Sequencer_Designer.Tests
{
    public class ValueExpressionTests
    {
        class Holder { public int Field; }

        // Bit-field editors read and write their settings through lambda-backed ValueExpressions.
        [Fact]
        public void LambdaExpressionReadsAndWritesItsMember()
        {
            var holder = new Holder { Field = 3 };
            var expression = ValueExpression.Create(() => holder.Field);
            int changed = 0;
            expression.ValueChanged += (s, e) => changed++;

            Assert.Equal(3, expression.Value);
            expression.Value = 7;
            Assert.Equal(7, holder.Field);
            Assert.Equal(1, changed);
            Assert.Equal(typeof(int), expression.ValueType);
        }
    }
}
