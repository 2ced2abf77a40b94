namespace LanreTra
{
    /// <summary>
    /// A name with an int value, used as a combo box item or as the Tag of one. The value is an
    /// int because the handlers test <c>Tag is int</c>.
    /// </summary>
    public class NameVal
    {
        /// <summary>
        /// Text shown for the item
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Value of the item
        /// </summary>
        public int Value { get; }

        /// <summary>
        /// A named value
        /// </summary>
        /// <param name="name">text shown for the item</param>
        /// <param name="value">value of the item</param>
        public NameVal(string name, int value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// The name, so a combo box that holds the item shows it
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
