/*
 * Holds an IComparer that orders Assembly objects by simple name (ignoring case), then by version,
 * then by culture, with nulls and missing cultures placed first. It also holds a TypeConverter
 * that converts TriBool to and from strings, bool and TriBoolValue. That converter also produces
 * an InstanceDescriptor for designer serialization and offers exactly Default, Yes and No as
 * standard values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace ZaltaVex.Licensing.Core {
	sealed class AssemblyComparer : IComparer {
		public int Compare(object x, object y) {
			// A null sorts before any non-null value, and two nulls compare equal.
			if (x == null) {
				if (y == null) {
					return 0;
				}
				return -1;
			}
			if (y == null) {
				return 1;
			}
			if (Object.ReferenceEquals(x, y)) {
				return 0;
			}
			Assembly xAssem = x as Assembly;
			Assembly yAssem = y as Assembly;
			AssemblyName xName = xAssem.GetName();
			AssemblyName yName = yAssem.GetName();
			int result;
			// The comparison ignores case, so "System" and "system" tie and fall through to the
			// version check.
			result = String.Compare(xName.Name, yName.Name, true);
			if (result != 0) {
				return result;
			}
			// Version.CompareTo compares major, minor, build and revision in that order.
			result = xName.Version.CompareTo(yName.Version);
			if (result != 0) {
				return result;
			}
			// An assembly with no culture sorts before one with a culture; two without a culture
			// compare equal.
			if (xName.CultureInfo == null && yName.CultureInfo != null) {
				return -1;
			}
			if (yName.CultureInfo == null) {
				return xName.CultureInfo == null ? 0 : 1;
			}
			string xCulture = xName.CultureInfo.Name;
			string yCulture = yName.CultureInfo.Name;
			if (xCulture == null) {
				if (y == null) {
					return 0;
				}
				return -1;
			}
			if (yCulture == null) {
				return 1;
			}
			// Culture names are compared case-sensitively by String.Compare, so "de-DE" sorts
			// before "en-US".
			return String.Compare(xCulture, yCulture);
		}
	}

	sealed class TriBoolConverter : TypeConverter {
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			if (sourceType == typeof(string) || sourceType == typeof(bool) || sourceType == typeof(TriBoolValue)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			if (destinationType == typeof(string) || destinationType == typeof(bool) || destinationType == typeof(TriBoolValue) || destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			string s = value as string;
			if (s != null) {
				// The string is matched to a TriBoolValue name without regard to case, so "yes"
				// gives Yes; an unknown name makes Enum.Parse throw ArgumentException.
				return new TriBool((TriBoolValue)Enum.Parse(typeof(TriBoolValue), s, true));
			}
			else if (value is bool) {
				return new TriBool((bool)value);
			}
			else if (value is TriBoolValue) {
				return new TriBool((TriBoolValue)value);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
			if (destinationType == null) {
				throw new ArgumentNullException("destinationType");
			}
			if (destinationType == typeof(string)) {
				// A null value becomes a null string.
				if (value == null) {
					return null;
				}
				TriBool tri = (TriBool)value;
				return tri.ToString(null, culture);
			}
			else if (destinationType == typeof(bool)) {
				// Uses TriBool's conversion operator to bool.
				return (bool)((TriBool)value);
			}
			else if (destinationType == typeof(TriBoolValue)) {
				return ((TriBool)value).Value;
			}
			else if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
				// Points at the TriBool(TriBoolValue) constructor with the current Value, so
				// designer-generated code rebuilds the value through that constructor call.
				TriBool tri = (TriBool)value;
				object[] objArray1 = new object[] { tri.Value };
				Type[] typeArray1 = new Type[] { typeof(TriBoolValue) };
				ConstructorInfo info1 = typeof(TriBool).GetConstructor(typeArray1);
				return new System.ComponentModel.Design.Serialization.InstanceDescriptor(info1, objArray1);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
			// Returning true restricts the editor to the standard values, with no free text.
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			// The array order sets the order of the offered list: Default, Yes, No.
			return new StandardValuesCollection(new TriBool[] { new TriBool(TriBoolValue.Default), new TriBool(TriBoolValue.Yes), new TriBool(TriBoolValue.No) });
		}
	}
}
