/*
 * Wraps a value that is either a stored constant or a parameterless lambda over some member, and
 * gives both kinds the same read, write and change-notification surface that
 * CustomPropertyDescriptor uses. A lambda is compiled on first use, under a lock, and the cached
 * delegate is invoked on each read. A write builds a call that assigns the new value through the
 * lambda body. Every write raises ValueChanging with the new value first and ValueChanged after
 * the store.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Super_Sequencer_Designer
{
    public class ValueChangingEventArgs : EventArgs
    {
        public ValueChangingEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; private set; }
    }

    public class ValueExpression
    {
        /// <summary>
        /// Both events start with an empty handler, so raising them needs no null check.
        /// </summary>
        public event EventHandler ValueChanged = (a, b) => { };
        public event EventHandler<ValueChangingEventArgs> ValueChanging = (a, b) => { };

        private object m_value;
        private LambdaExpression m_expression;
        private Delegate m_compiledExpression;

        object m_compileLock = new object();

        /// <summary>
        /// Construction goes through the Create overloads; passing a lambda selects the expression
        /// overload, and anything else is stored as a constant.
        /// </summary>
        private ValueExpression(LambdaExpression memberExpression)
        {
            m_expression = memberExpression;
        }

        private ValueExpression(object value)
        {
            m_value = value;
        }

        public static ValueExpression Create<T>(Expression<Func<T>> memberExpression)
        {
            return new ValueExpression(memberExpression);
        }

        public static ValueExpression Create<T>(T value)
        {
            return new ValueExpression(value);
        }

        public override bool Equals(object obj)
        {
            var expression = obj as ValueExpression;
            if(expression == null)
                return false;

            // Lambdas compare by compiled delegate; constants compare by reference, so two
            // separately boxed values of 5 are unequal, matching the identity hash in GetHashCode.
            if (m_expression != null)
                return CompiledExpression.Equals(expression.CompiledExpression);
            else
                return m_value == expression.m_value;
        }

        public override int GetHashCode()
        {
            if (m_expression != null)
                return CompiledExpression.GetHashCode();
            return RuntimeHelpers.GetHashCode(m_value);
        }

        public void Compile()
        {
            lock (m_compileLock)
            {
                // Checking inside the lock means concurrent first reads compile the lambda only
                // once.
                if(m_compiledExpression == null && m_expression != null)
                    m_compiledExpression = m_expression.Compile();
            }
        }

        /// <summary>
        /// Called through reflection by the Value setter; the ref parameter lets an expression tree
        /// write to the member passed in.
        /// </summary>
        static void Assign<T>(ref T left, T right)
        {
            left = right;
        }

        public bool IsLambda
        {
            get { return m_expression != null; }
        }

        #region Getting and Setting
        public object Value
        {
            get
            {
                if (!IsLambda)
                    return m_value;

                return CompiledExpression.DynamicInvoke();
            }
            set
            {
                ValueChanging(this,new ValueChangingEventArgs(value));
                if (!IsLambda)
                {
                    m_value = value;
                }
                else if (IsLambda)
                {
                    // Assign<T> is closed over the lambda body's type, the value is converted to
                    // that type, and the body is passed as the ref argument, so invoking the built
                    // lambda stores the value into the member the original lambda reads. An
                    // unconvertible value throws before ValueChanged is raised.
                    MethodInfo generatedAssign = this.GetType().GetMethod("Assign", BindingFlags.Static | BindingFlags.NonPublic)
                                                               .MakeGenericMethod(m_expression.Body.Type);

                    UnaryExpression valueConstant = Expression.Convert(Expression.Constant(value), m_expression.Body.Type);

                    // A new lambda is built and compiled on every write; only reads reuse the
                    // cached delegate.
                    Expression.Lambda(Expression.Call(generatedAssign, m_expression.Body, valueConstant)).Compile().DynamicInvoke();
                }
                ValueChanged(this, EventArgs.Empty);
            }
        }

        public Type ValueType
        {
            get
            {
                // Reading CompiledExpression compiles the lambda if needed; it is null only for
                // constants.
                if (CompiledExpression == null)
                {
                    if (m_value == null)
                        return null;

                    return m_value.GetType();
                }

                return m_expression.Body.Type;
            }
        }
        #endregion

        #region Lambda
        Delegate CompiledExpression
        {
            get
            {
                Compile();
                return m_compiledExpression;
            }
        }

        #endregion
    }
}
