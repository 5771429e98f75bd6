/*
 * Defines a note asset whose Note setter raises a change notification on every set, and whose
 * Clone copies Id, Note and Time into a new instance.
 */
using LorroZo.Models;

namespace App.Commands
{
    public sealed class TideChartNote : IAsset
    {
        private string _note;

        public string Note
        {
            get { return _note; }
            set
            {
                _note = value;
                NotifyPropertyChanged("Note");
            }
        }

        public override object Clone()
        {
            var n = new TideChartNote();
            n.Id = this.Id;
            n.Note = this.Note;
            n.Time = this.Time;

            return n;
        }
    }
}
