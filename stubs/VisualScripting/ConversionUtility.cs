// Stand-in for Unity Visual Scripting's ConversionUtility: converts a value to T, through T itself, a conversion operator of the value's type, or IConvertible.
using System;
using System.Linq;
using System.Reflection;

namespace Unity.VisualScripting
{
	public static class ConversionUtility
	{
		public static T ConvertTo<T>(this object value)
		{
			if (value is T t) return t;
			MethodInfo op = value?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(m => (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == typeof(T) && m.GetParameters()[0].ParameterType == value.GetType());
			return op != null ? (T)op.Invoke(null, new[] { value }) : (T)Convert.ChangeType(value, typeof(T));
		}
	}
}
