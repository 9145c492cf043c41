using System;
using System.Runtime.Serialization;

namespace Nornenia.Archive
{
	/// <summary>
	/// A named property value of a fixed type. The type comes from the constructor, or from the
	/// first value; a value of another type is refused with a DescValueInvalidTypeException.
	/// </summary>
	[Serializable]
	public class DescValue : IDescValue
	{
		private object value;

		public DescValue(string name, Type type)
		{
			Name = name;
			Type = type;
		}

		public DescValue(string name, object value)
		{
			Name = name;
			Type = value == null || value is DBNull ? null : value.GetType();
			this.value = value;
		}

		public string Name { get; }

		public Type Type { get; private set; }

		public bool Changed { get; private set; }

		public bool HasValue => value != null && !(value is DBNull);

		public object Value
		{
			get { return value; }
			set { SetValue(value, true); }
		}

		public void SetValue(object newValue, bool changed)
		{
			if (newValue != null && !(newValue is DBNull))
			{
				if (Type == null)
					Type = newValue.GetType();
				else if (!Type.IsInstanceOfType(newValue))
					throw new DescValueInvalidTypeException(this, Name, newValue.GetType().Name);
			}
			value = newValue;
			Changed = changed;
		}

		public T GetValue<T>(T defaultValue)
		{
			if (!HasValue)
				return defaultValue;
			if (value is T typed)
				return typed;
			return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
		}

		/// <summary>
		/// True for the integral and floating point types and decimal.
		/// </summary>
		public static bool IsNumber(Type type)
		{
			var code = Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type);
			return code >= TypeCode.SByte && code <= TypeCode.Decimal;
		}

		[Serializable]
		public class DescValueInvalidTypeException : NorneniaException
		{
			protected DescValueInvalidTypeException(SerializationInfo info, StreamingContext context)
				: base(info, context)
			{
			}

			/// <summary>
			/// The value name sits at index 0, the refused type's name at index 1.
			/// </summary>
			public DescValueInvalidTypeException(object thrower, string name, string typeName)
				: base(thrower, NorneniaException.MakeArgs(name, typeName))
			{
			}

			public string ValueName => args[0] as string;

			public string ValueType => args[1] as string;

			protected override string ResourcePath()
			{
				return typeof(DescValueInvalidTypeException).FullName;
			}
		}
	}
}
