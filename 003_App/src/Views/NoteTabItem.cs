/*
 * Tab item holding a note; setting Note raises a change notification, and Clone copies Id, Note
 * and Time into a fresh instance.
 */
namespace Views
{
    public sealed class NoteTabItem : ITabItem
    {
        private string note;
        public NoteTabItem() { }
        public string Note
        {
            get
            {
                return note;
            }
            set
            {
                note = value;
                OnPropertyChanged(ResourceStrings.Lookup(-904147185));
            }
        }
        public override object Clone()
        {
            NoteTabItem c = new NoteTabItem();
            c.Id = Id;
            // This goes through the setter, so the copy raises its own notification.
            c.Note = Note;
            c.Time = Time;
            return c;
        }
    }
}
