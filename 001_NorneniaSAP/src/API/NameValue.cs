namespace Nornenia.API
{
    /// <summary>
    /// A named value, as SapPosDataJson collects them per position.
    /// </summary>
    public class NameValue
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
