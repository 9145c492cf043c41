using System;

namespace Nornenia.Archive
{
	/// <summary>
	/// One named property of a document or content.
	/// </summary>
	public interface IDescValue
	{
		string Name { get; }

		object Value { get; set; }

		bool HasValue { get; }

		bool Changed { get; }

		Type Type { get; }

		T GetValue<T>(T defaultValue);

		void SetValue(object value, bool changed);
	}
}
