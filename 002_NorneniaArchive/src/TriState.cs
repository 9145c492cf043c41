namespace Nornenia.Archive
{
    /// <summary>
    /// A cached yes/no answer that may not have been asked yet.
    /// </summary>
    public struct TriState
    {
        readonly bool? _value;

        TriState(bool value)
        {
            _value = value;
        }

        public bool IsNotSet => !_value.HasValue;

        public static explicit operator TriState(bool value) => new TriState(value);

        public static explicit operator bool(TriState value) => value._value.Value;
    }
}
