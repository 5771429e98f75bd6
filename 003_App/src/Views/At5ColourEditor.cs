/*
 * Keeps a Lowrance colour item and a Lowrance colour selection view model in step in both
 * directions. The constructor seeds the selection with the item's Id and listens to the
 * selection's PropertyChanged. Each change there builds a new item from the selected Id and routes
 * it through the VectorColour setter. That setter pushes a colour back to the selection only when
 * the Id differs, so the round trip stops after one pass.
 */
namespace Views
{
    using LorroZo;
    using System.ComponentModel;

    /// <summary>
    /// Edits a Lowrance colour through a LorroZo.ui.dialogs.LowranceColorSelectViewModel and keeps it in step with
    /// VectorColour in both directions.
    /// </summary>
    public sealed class At5ColourEditor : ColourSelectorViewModel
    {
        private LowranceColourItem colour;
        private readonly LorroZo.ui.dialogs.LowranceColorSelectViewModel colourSelection;

        public At5ColourEditor(LowranceColourItem value)
        {

            colour = value;
            colourSelection = new LorroZo.ui.dialogs.LowranceColorSelectViewModel(colour?.LowranceColor?.Id);
            // Any property change on the selection, not only SelectedColor, re-runs
            // OnSelectionChanged.
            LowranceColour.PropertyChanged += OnSelectionChanged;
        }

        public override IColourSource VectorColour
        {
            get { return colour; }

            set
            {
                // When value and colour are both null this branch is skipped, and the next one
                // sets colour to null without clearing the selection.
                if (!ReferenceEquals(value, colour) && value is null)
                {
                    colour = null;
                    LowranceColour.SelectedColor = null;
                }
                else if (!(value is LowranceColourItem))
                {
                    // this is a different colour type, so just ignore it
                    colour = null;
                }
                else
                {
                    var temp = (value as LowranceColourItem).LowranceColor.Id;
                    var prev = colour?.LowranceColor?.Id;
                    if (temp != prev)
                    {
                        colour = (LowranceColourItem)value;
                        LowranceColour.SelectedColor = colour.LowranceColor;
                    }
                }
                // Raised on every set, even when the Id matched and nothing changed.
                OnVectorColourChanged();
            }
        }

        private void OnSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            VectorColour = LowranceColour.SelectedColor != null
                ? new LowranceColourItem(LowranceColour.SelectedColor.Id)
                : null;
        }

        public LorroZo.ui.dialogs.LowranceColorSelectViewModel LowranceColour => colourSelection;
    }
}
