/*
 * Lets a PropertyGrid show an object whose properties are defined at run time. ClassCustom holds a
 * list of descriptors and reports them as its properties, both as its own ICustomTypeDescriptor
 * and, being an ExpandableObjectConverter, when it appears nested as another property's value.
 * Each CustomPropertyDescriptor takes its display name, category, visibility, order, editor and
 * converter from ValueExpression objects, and reads and writes its value through a ValueExpression
 * rather than through the component the grid passes in. GetProperties filters the list by the
 * attributes the grid requests and sorts it with CompareTo, so Order and then DisplayName decide
 * the row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// Custom object must derive from this in order to support using custom properties
    /// </summary>
    public class ClassCustom : ExpandableObjectConverter, ICustomTypeDescriptor, IList<PropertyDescriptor>
    {
        /// <summary>
        /// Backing list for the IList implementation; descriptors stay in insertion order except
        /// after an indexer set, which re-sorts them.
        /// </summary>
        List<PropertyDescriptor> m_properties = new List<PropertyDescriptor>();
        /// <summary>
        /// Shared placeholder returned by GetPropertyOwner for descriptors that do not belong to
        /// this instance; one object serves every ClassCustom.
        /// </summary>
        static object m_defaultOwner = new object();

        #region IList<PropertyDescriptor> Members

        public IEnumerator<PropertyDescriptor> GetEnumerator()
        {
            return m_properties.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_properties.GetEnumerator();
        }

        public int IndexOf(PropertyDescriptor item)
        {
            return m_properties.IndexOf(item);
        }

        /// <summary>
        /// Insert and Add do not sort, so positions follow insertion until the indexer is assigned;
        /// GetProperties always sorts its own copy.
        /// </summary>
        public void Insert(int index, PropertyDescriptor item)
        {
            m_properties.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            m_properties.RemoveAt(index);
        }

        public PropertyDescriptor this[int index]
        {
            get
            {
                return m_properties[index];
            }
            set
            {
                // After this sort the item just stored may no longer be at index. The sort uses
                // the descriptors' IComparable implementation, so every element must be a
                // CustomPropertyDescriptor or the cast in CompareTo throws.
                m_properties[index] = value;
                m_properties.Sort();
            }
        }

        #endregion

        #region ICollection<PropertyDescriptor> Members

        public void Add(PropertyDescriptor item)
        {
            m_properties.Add(item);
        }

        public void Clear()
        {
            m_properties.Clear();
        }

        public bool Contains(PropertyDescriptor item)
        {
            return m_properties.Contains(item);
        }

        public void CopyTo(PropertyDescriptor[] array, int arrayIndex)
        {
            m_properties.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return m_properties.Count; }
        }

        public bool IsReadOnly
        {
            // The list is always writable; nothing in this class prevents changes.
            get { return false; }
        }

        public bool Remove(PropertyDescriptor item)
        {
            return m_properties.Remove(item);
        }

        #endregion

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // Conversion to string yields null, so no summary text is produced for this
                // object; other target types use the ExpandableObjectConverter behavior.
                return null;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        #region ICustomTypeDescriptor Members

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // The value argument is ignored and this instance's own descriptors are returned,
            // which gives the right rows when the converter and the value are the same object, as
            // with a ClassCustom handed out by CustomPropertyDescriptor.Converter.
            return this.GetProperties(attributes);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public string GetClassName()
        {
            // Passing true tells TypeDescriptor to ignore this object's ICustomTypeDescriptor
            // implementation; without it these lookups would call back into this class and
            // recurse.
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        //Gets properties allowing for backers attributes
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Descriptors are read through this object's enumerator, so the result reflects the
            // list's current contents on each call.
            List<PropertyDescriptor> props = new List<PropertyDescriptor>();

            foreach (PropertyDescriptor property in this)
            {
                AttributeCollection attributesBackers = property.Attributes;

                //Ensures all attributes are in backers
                bool shouldAdd = true;
                // A null filter keeps every descriptor.
                if (attributes != null)
                {
                    foreach (Attribute a in attributes)
                    {
                        // AttributeCollection.Contains matches by attribute type and equality, so
                        // a descriptor whose Attributes carries BrowsableAttribute(false) is left
                        // out when the grid asks for BrowsableAttribute(true).
                        if (!attributesBackers.Contains(a))
                        {
                            shouldAdd = false;
                            break;
                        }
                    }
                }

                if (shouldAdd)
                    props.Add(property);
            }

            // Sorting uses CustomPropertyDescriptor.CompareTo: Order 1 sorts before Order 5, which
            // sorts before any descriptor without an Order, and equal orders fall back to
            // DisplayName.
            props.Sort();

            return new PropertyDescriptorCollection(props.ToArray());
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return this.GetProperties(null);
        }

        public object GetPropertyOwner(PropertyDescriptor property)
        {
            // A null descriptor and one not found in this list both get the shared placeholder
            // owner rather than null.
            if (property == null)
                return m_defaultOwner;
           
            foreach (PropertyDescriptor our_property in this)
            {
                // This is a reference comparison, not the overridden Equals, so only the very
                // descriptor instances held in this list map to this object.
                if (our_property == property)
                    return this;
            }

            return m_defaultOwner;
        }
        #endregion
    }

    /// <summary>
    /// Describes properties in the <see cref="PropertyGrid"/>
    /// </summary>
    public class CustomPropertyDescriptor : PropertyDescriptor, IComparable
    {
        /// <summary>
        /// construct a new <see cref="CustomPropertyDescriptor"/> instance
        /// using a property name and attributes
        /// </summary>
        /// <param name="name">the name of the property value</param>
        public CustomPropertyDescriptor(string name)
            : base(name, null)
        {
            // Each instance takes the next value of a static counter, giving it an identity that
            // Equals checks before comparing contents.
            m_id = s_id++;
        }

        private static int s_id = 0;
        private int m_id;

        /// <summary>
        /// determines whether or not this object is equal the specified object
        /// </summary>
        /// <param name="obj">the object compare it to</param>
        /// <returns>true, if the objects are equal; false, otherwise.</returns>
        public override bool Equals(object _property)
        {
            // Instances of other types are never equal, even when the base comparison would accept
            // them.
            CustomPropertyDescriptor property = _property as CustomPropertyDescriptor;
            if (property == null)
                    return false;

            if (this.m_id == property.m_id)
                return true;

            // Apart from identity, equality needs the base PropertyDescriptor comparison to hold
            // and then every optional expression pair to match: both null, or both present with
            // equal content.
            if (!base.Equals(_property))
                return false;

            // Categories compare their evaluated values, not the ValueExpression objects, so two
            // separate expressions yielding the same text are equal.
            if (CategoryExpression == null || property.CategoryExpression == null)
            {
                if (CategoryExpression != property.CategoryExpression)
                    return false;
            }
            else if (!CategoryExpression.Value.Equals(property.CategoryExpression.Value))
            {
                return false;
            }

            // Editor types are compared as ValueExpression objects, whose Equals compares
            // constants by reference and lambdas by their compiled delegates.
            if (EditorTypeExpression == null || property.EditorTypeExpression == null)
            {
                if (EditorTypeExpression != property.EditorTypeExpression)
                    return false;
            }
            else if (!EditorTypeExpression.Equals((object)property.EditorTypeExpression))
            {
                return false;
            }

            if (EditorParametersExpression == null || property.EditorParametersExpression == null)
            {
                if (EditorParametersExpression != property.EditorParametersExpression)
                    return false;
            }
            else
            {
                // Editor parameters are usually arrays, so they are compared element by element
                // through SequenceEqual rather than by reference.
                object value1 = EditorParametersExpression.Value;
                object value2 = property.EditorParametersExpression.Value;

                if (!SequenceEqual(value1, value2))
                    return false;
            }

            if (ValueFormatterExpression == null || property.ValueFormatterExpression == null)
            {
                if (ValueFormatterExpression != property.ValueFormatterExpression)
                    return false;
            }
            else if (!ValueFormatterExpression.Value.Equals(property.ValueFormatterExpression.Value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The hash code for this object
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Only the name feeds the hash; descriptors that are equal by id are the same instance
            // and so share it.
            return base.NameHashCode;
        }

        /// <summary>
        /// Compares two values recursively: non-enumerable values use null-aware Equals, and
        /// enumerables are walked in step with each element pair compared the same way. Strings are
        /// enumerable, so they are compared character by character. For example {1, "a"} against
        /// {1, "a"} is true, while {1, 2} against {1} is false because the first sequence still has
        /// an element when the second runs out.
        /// </summary>
        private bool SequenceEqual(object obj1, object obj2)
        {
            var enumerable1 = obj1 as System.Collections.IEnumerable;
            var enumerable2 = obj2 as System.Collections.IEnumerable;

            if (enumerable1 == null || enumerable2 == null)
            {
                // If only one side is enumerable, the pair is compared with Equals on the first
                // value.
                if (obj1 == null || obj2 == null)
                    return obj1 == obj2;

                return obj1.Equals(obj2);
            }

            var iter1 = enumerable1.GetEnumerator();
            var iter2 = enumerable2.GetEnumerator();

            // Both enumerators are advanced on every pass, and the length check below uses the
            // last result of each.
            bool more1, more2;
            while ((more1 = iter1.MoveNext()) & (more2 = iter2.MoveNext()))
            {
                if(!SequenceEqual(iter1.Current, iter2.Current))
                    return false;
            }

            if (more1 || more2)
                return false;

            return true;
        }

        /// <summary>
        /// This <see cref="AttributeCollection"/> containing: <see cref="CategoryAttribute"/>, <see cref="EditorAttribute"/>
        /// </summary>
        public override AttributeCollection Attributes
        {
            get
            {
                List<Attribute> attributes = new List<Attribute>();
                // These are the attributes declared on the descriptor's own class; they are copied
                // only when an editor type is set.
                AttributeCollection initialAttributes = TypeDescriptor.GetAttributes(this);

                // A new collection is built on every read, so the values come from the expressions
                // at the moment the grid asks.
                if (CategoryExpression != null)
                    attributes.Add(new CategoryAttribute((string)CategoryExpression.Value));

                // Hiding is expressed as BrowsableAttribute(false), which the attribute filter in
                // ClassCustom.GetProperties uses to drop the row.
                if (VisibleExpression != null && !(bool)VisibleExpression.Value)
                    attributes.Add(new BrowsableAttribute(false));

                // The editor expression must evaluate to a Type; any other value is treated as no
                // editor.
                Type editorType = EditorTypeExpression == null ? null : EditorTypeExpression.Value as Type;
                if (editorType != null)
                {
                    // The second argument names UITypeEditor as the editor base type, the kind of
                    // editor the property grid looks up.
                    EditorAttribute att = new EditorAttribute(editorType, typeof(System.Drawing.Design.UITypeEditor));

                    for (int i = 0; i < initialAttributes.Count; ++i)
                    {
                        attributes.Add(initialAttributes[i]);
                    }

                    attributes.Add(att);
                }

                return new AttributeCollection(attributes.ToArray());
            }
        }

        /// <summary>
        /// always returns false
        /// </summary>
        /// <param name="component">not used</param>
        /// <returns>false</returns>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        //always returns null
        /// <summary>
        /// always returns null, not used.
        /// </summary>
        public override Type ComponentType
        {
            get { return null; }
        }

        /// <summary>
        /// Get the value of the specified component
        /// </summary>
        /// <param name="component">not used</param>
        /// <returns>value contained within the Value Expression of this property.</returns>
        public override object GetValue(object component)
        {
            // The component argument is ignored: the value lives in ValueExpression, so a
            // descriptor is bound to one value whichever object the grid passes. ValueExpression
            // must be set or this throws NullReferenceException.
            return this.ValueExpression.Value;
        }

        /// <summary>
        /// sets the value of the specified component to the value specified.
        /// </summary>
        /// <param name="component">not used</param>
        /// <param name="value">the new value</param>
        public override void SetValue(object component, object value)
        {
            // Setting through ValueExpression raises its ValueChanging and ValueChanged events,
            // and for a lambda expression writes through to the member it reads.
            this.ValueExpression.Value = value;
        }

        #region  Over-rides  
        /// <summary>
        /// Gets the description for this <see cref="CustomPropertyDescriptor"/>
        /// </summary>
        public override string Description
        {
            get
            {
                if (DescriptionExpression != null)
                    return (string)DescriptionExpression.Value;
                return null;
            }
        }

        /// <summary>
        /// Gets the category
        /// </summary>
        public override string Category
        {
            get 
            {
                if (CategoryExpression != null)
                    return (string)CategoryExpression.Value;
                return null;
            } 
        }

        /// <summary>
        /// gets the <see cref="TypeConverter"/>
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                // A value that is itself a TypeConverter, such as a nested ClassCustom, serves as
                // its own converter, which lets the grid expand it.
                if(ValueExpression.Value is TypeConverter)
                    return ValueExpression.Value as TypeConverter;

                // A formatter value that is not a TypeConverter yields null here rather than
                // falling through to the base converter.
                if (ValueFormatterExpression != null)
                    return ValueFormatterExpression.Value as TypeConverter;

                return base.Converter;
            }
        }

        /// <summary>
        /// gets the Display Name for this <see cref="CustomPropertyDescriptor"/>
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // DisplayNameExpression must be set and evaluate to a string; CompareTo also
                // depends on it when orders tie.
                return (string)DisplayNameExpression.Value;
            }
        }

        /// <summary>
        /// gets if this <see cref="CustomPropertyDescriptor"/> is brwosable
        /// </summary>
        public override bool IsBrowsable
        {
            get
            {
                if (VisibleExpression == null)
                    return base.IsBrowsable;

                return (bool)VisibleExpression.Value;
            }
        }

        /// <summary>
        /// gets if this <see cref="CustomPropertyDescriptor"/> is read only
        /// </summary>
        public override bool IsReadOnly
        {
            get 
            {
                // Without an IsReadOnlyExpression the property is editable.
                if (IsReadOnlyExpression == null)
                    return false;

                return (bool)IsReadOnlyExpression.Value;
            }
        }

        /// <summary>
        /// not used
        /// </summary>
        /// <param name="component"></param>
        public override void ResetValue(object component)
        {
            //nothing to reset from here, due to the fact that the bitfield usually
            //will not have a default value
        }
        /// <summary>
        /// gets whether or not this <see cref="CustomPropertyDescriptor"/> should be serialized
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override bool ShouldSerializeValue(object component)
        {
            return false; //don't serialize the value
        }
        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            CustomPropertyDescriptor rtn = this;
            // obj must be a CustomPropertyDescriptor; anything else throws InvalidCastException.
            CustomPropertyDescriptor comp = (CustomPropertyDescriptor)obj;

            // A missing OrderExpression counts as int.MaxValue, placing such descriptors after all
            // ordered ones; for example order 3 against none gives thisOrder 3, compOrder
            // int.MaxValue and a result of -1.
            int thisOrder = rtn.OrderExpression == null ? int.MaxValue : (int)rtn.OrderExpression.Value;
            int compOrder = comp.OrderExpression == null ? int.MaxValue : (int)comp.OrderExpression.Value;

            // Ties, including two unordered descriptors, sort by DisplayName using
            // culture-sensitive string comparison.
            if(thisOrder == compOrder)
                return rtn.DisplayName.CompareTo(comp.DisplayName);

            if(compOrder > thisOrder)
                return -1;

            return 1;
        }

        #endregion

        public override Type PropertyType
        {
            // The type comes from the value expression: a lambda's declared body type, or the
            // runtime type of a constant, which is null for a null constant.
            get { return ValueExpression.ValueType; }
        }

        public ValueExpression CategoryExpression { get; set; }
        public ValueExpression DescriptionExpression { get; set; }
        public ValueExpression EditorParametersExpression { get; set; }
        public ValueExpression DisplayNameExpression { get; set; }
        public ValueExpression EditorTypeExpression { get; set; }
        public ValueExpression IsReadOnlyExpression { get; set; }
        public ValueExpression ValueFormatterExpression { get; set; }
        public ValueExpression ValueExpression { get; set; }
        public ValueExpression VisibleExpression { get; set; }
        public ValueExpression OrderExpression { get; set; }
    }
}
