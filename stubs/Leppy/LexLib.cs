// Stand-in for the Leppy script engine (Caldarix.Leppy): file names and member access.
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Caldarix.Leppy
{
	public class LexLib
	{
		/// <summary>
		/// The file's name without folder and extension: "/a/b/test.xml" gives "test".
		/// </summary>
		public static string ExtractFileName(string FileName)
		{
			return Path.GetFileNameWithoutExtension(FileName);
		}
	}

	public class Invoker
	{
		/// <summary>
		/// Reads each dotted name in turn as a public property or field; a missing member or a
		/// null on the way gives null.
		/// </summary>
		public static object getAttribute(object Target, string Name, bool IgnoreCase)
		{
			BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
			if (IgnoreCase)
				flags |= BindingFlags.IgnoreCase;
			foreach (string s in Name.Split('.'))
			{
				if (Target == null)
					return null;
				PropertyInfo p = Target.GetType().GetProperty(s, flags);
				FieldInfo f = Target.GetType().GetField(s, flags);
				if (p != null)
					Target = p.GetValue(Target, null);
				else if (f != null)
					Target = f.GetValue(Target);
				else
					return null;
			}
			return Target;
		}

		/// <summary>
		/// Sets a public property, converting the value (a script's string or an expression's
		/// result) to the property's type.
		/// </summary>
		internal static void setAttribute(object Target, string Name, object Value)
		{
			PropertyInfo p = Target.GetType().GetProperty(Name);
			if (p == null)
				throw new Exception(string.Format("{0} has no property {1}", Target.GetType().Name, Name));
			if (Value != null && !p.PropertyType.IsInstanceOfType(Value))
			{
				TypeConverter tc = TypeDescriptor.GetConverter(p.PropertyType);
				if (tc.CanConvertFrom(Value.GetType()))
					Value = tc.ConvertFrom(null, CultureInfo.InvariantCulture, Value);
				else
					Value = Convert.ChangeType(Value, p.PropertyType, CultureInfo.InvariantCulture);
			}
			p.SetValue(Target, Value, null);
		}
	}
}
