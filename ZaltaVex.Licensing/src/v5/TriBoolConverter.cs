/*
 * Lets designers and property grids edit TriBool values. It builds a TriBool from a TriBoolValue
 * name, a bool or a TriBoolValue. It turns one back into a string, a bool, a TriBoolValue or an
 * InstanceDescriptor for generated code. The standard values Default, Yes and No are exclusive, so
 * a grid offers only those three.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v5
{

    internal sealed class TriBoolConverter : TypeConverter
    {
        public TriBoolConverter()
        {
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string) || sourceType == typeof(bool) || sourceType == typeof(TriBoolValue))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string) || destinationType == typeof(bool) || destinationType == typeof(TriBoolValue) || destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string x = value as string;
            // Parsing ignores letter case and the culture, so "yes" and "YES" both give Yes. A
            // name that is not a TriBoolValue member makes Enum.Parse throw.
            if(null!= x)
                return new TriBool((TriBoolValue)Enum.Parse(typeof(TriBoolValue), x, true));
  
            if (value is bool)
                return new TriBool((bool)value);
            
            if(value is TriBoolValue)
                return new TriBool((TriBoolValue)value);


            // Any other source type goes to the base converter, which throws NotSupportedException
            // for types it cannot handle.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (null == destinationType)
                throw new ArgumentNullException("destinationType");


            if (destinationType == typeof(string))
            {
                // Only this branch checks for null. The other branches cast value directly.
                if (null == value)
                    return null;

                TriBool tg = (TriBool)value;
                return tg.ToString(null, culture);
            }
            else if (destinationType == typeof(bool))
            {
                // Uses a conversion operator from TriBool to bool, so the result for each value is
                // whatever TriBool defines.
                return (bool)(TriBool)value;
            }
            else if (destinationType == typeof(TriBoolValue))
            {
                return ((TriBool)value).Value;
            }
            else if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                TriBool j = (TriBool)value;
                object[] l = new object[] { j.Value};
                Type[] m = new Type[] { typeof(TriBoolValue) };
                // Points generated code at TriBool's constructor that takes one TriBoolValue, so
                // the value is rebuilt as new TriBool(value).
                ConstructorInfo n = typeof(TriBool).GetConstructor(m);
                return new System.ComponentModel.Design.Serialization.InstanceDescriptor(n, l);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // A new collection of new instances is built on each call, in the order Default, Yes,
            // No.
            return new TypeConverter.StandardValuesCollection(new TriBool [] { new TriBool(TriBoolValue.Default), new TriBool(TriBoolValue.Yes), new TriBool(TriBoolValue.No) });
        }
    }
}
