namespace Elmetor.Ops
{
    /// <summary>
    /// One entry of a selection list on an Ops screen: its number in the list, the name shown,
    /// the id of what it selects, a value and whether it starts selected. Where no id is given
    /// the number is the id.
    /// </summary>
    public class OpsSelectionEntry
    {
        public OpsSelectionEntry(long number, string name)
            : this(number, name, number)
        {
        }

        public OpsSelectionEntry(long number, string name, long id)
            : this(number, name, id, id, false)
        {
        }

        public OpsSelectionEntry(long number, string name, long id, long value, bool isSelected)
        {
            Number = number;
            Name = name;
            ID = id;
            Value = value;
            IsSelected = isSelected;
        }

        public long Number { get; private set; }

        public string Name { get; private set; }

        public long ID { get; private set; }

        public long Value { get; private set; }

        public bool IsSelected { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
