using LorroZo.Core;

namespace Views
{
   /// <summary>
   /// Clone copies Id, Note and Time into a new instance; any other state the base holds is not
   /// carried over.
   /// </summary>
   public sealed class SonarNote : AssetBase
   {
      private string _note;

      public SonarNote()
      {
      }

      public string Note
      {
         get { return _note; }
         set
         {
            // Change notification reports the text property, so listeners bound to that key see
            // note edits.
            _note = value;
            OnPropertyChanged(ModelProps._text);
         }
      }

      public override object Clone()
      {
         return new SonarNote()
         {
            Id = Id,
            Note = Note,
            Time = Time
         };
      }
   }
}
