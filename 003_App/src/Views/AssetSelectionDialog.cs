/*
 * A dialog window that keeps a title and subtitle in fields and copies them into its two text
 * blocks only when the Loaded event fires, so SetTitle and SetSubtitle must be called before the
 * window loads for their text to show.
 */
using System.Windows;


namespace Views
{
    public sealed partial class AssetSelectionDialog : Window
    {
        private string _message;
        private string _message2;

        public AssetSelectionDialog()
        {
            InitializeComponent();
            // Text set after loading is stored but not displayed, because this handler runs only
            // once, at load time.
            Loaded += (s, e) =>
            {
                // Set the Text property of the text blocks
                subtitleBlock.Text = GetSubtitle();
                titleBlock.Text = GetTitle();
            };
        }

        public string GetTitle()
        {
            return _message;
        }

        public void SetTitle(string title)
        {
            _message = title;
        }

        public string GetSubtitle()
        {
            return _message2;
        }

        public void SetSubtitle(string subtitle)
        {
            _message2 = subtitle;
        }
    }
}
