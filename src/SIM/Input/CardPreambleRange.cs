/*
 * Holds a card preamble range as a start string, an end string and a count, each readable and
 * replaceable through a property; nothing here compares or validates the values.
 */
namespace Elmetor.Ops.SIM.Input
{
    public class CardPreambleRange
    {
        private string _start;
        private string _end;
        private int _count;

        public CardPreambleRange(string start, string end, int count)
        {
            this._start = start;
            this._end = end;
            this._count = count;
        }

        public string Start
        {
            get { return this._start; }
            set { this._start = value; }
        }

        public string End
        {
            get { return this._end; }
            set { this._end = value; }
        }

        public int Count
        {
            get { return this._count; }
            set { this._count = value; }
        }
    }
}
