/*
 * Shows an RTF document from an embedded resource whose name is built from the RTFFileName
 * property. The text is loaded into RtfEditor when the property changes and again on Loaded. Every
 * hyperlink in it is wired so a click starts the link's URI through the shell. The control's own
 * MaxHeight property is applied to the editor only when it is nonzero.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace Views
{
    [Marker]
    public sealed partial class RtfDocumentView : UserControl
    {
        public RtfDocumentView()
        {
            InitializeComponent();
            Loaded += RtfDocumentView_Loaded;
        }

        /// <summary>
        /// Each change of this property reloads the document at once through RTFFileNameChanged.
        /// </summary>
        public static readonly DependencyProperty RtfFileNameProperty = DependencyProperty.Register(
            "RTFFileName", typeof (string), typeof (RtfDocumentView),
            new UIPropertyMetadata(null, RTFFileNameChanged));

        public string RTFFileName
        {
            get { return (string) GetValue(RtfFileNameProperty); }
            set { SetValue(RtfFileNameProperty, value); }
        }

        /// <summary>
        /// It is registered without metadata, so its default is 0 and the Loaded handler reads 0 as
        /// unset.
        /// </summary>
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register(
            "MaxHeight", typeof (double), typeof (RtfDocumentView));

        public double MaxHeight
        {
            get { return (double) GetValue(MaxHeightProperty); }
            set { SetValue(MaxHeightProperty, value); }
        }

        /// <summary>
        /// A static callback that sends the change on to the instance that raised it.
        /// </summary>
        private static void RTFFileNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RtfDocumentView obj = d as RtfDocumentView;
            if (obj != null)
                obj.RTFFileNameChanged();
        }

        private void RTFFileNameChanged()
        {
            LoadDoc();
        }

        private void LoadDoc()
        {
            if (!String.IsNullOrEmpty(RTFFileName))
            {
                var assembly = Assembly.GetExecutingAssembly();
                // The resource name is a fixed prefix plus the file name, so a value of
                // "Intro.rtf" reads "LorroZo.Resources.Documentation_Intro.rtf".
                using (Stream stream = assembly.GetManifestResourceStream(string.Format("LorroZo.Resources.Documentation_{0}", RTFFileName)))
                {
                    TextRange range = new TextRange(RtfEditor.Document.ContentStart, RtfEditor.Document.ContentEnd);
                    // Loading across the whole content range replaces the existing text instead of
                    // appending to it.
                    range.Load(stream, DataFormats.Rtf);
                    FlowDocument document = RtfEditor.Document;
                    // Walks each context position; a hyperlink has exactly one element end, so
                    // each link in the loaded text gets the handler once.
                    for (TextPointer position = document.ContentStart; position != null && position.CompareTo(document.ContentEnd) <= 0; position = position.GetNextContextPosition(LogicalDirection.Forward))
                    {
                        if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementEnd && position.Parent is Hyperlink)
                        {
                            (position.Parent as Hyperlink).RequestNavigate += RtfDocumentView_RequestNavigate;
                        }
                    }
                }
            }
        }

        void RtfDocumentView_Loaded(object sender, EventArgs e)
        {
            // The nonzero check keeps the unset default of 0 from collapsing the editor's height.
            if (MaxHeight != 0) RtfEditor.MaxHeight = MaxHeight;
            LoadDoc();
        }

        /// <summary>
        /// The link text is passed to Process.Start, which lets the operating system open it with
        /// its default handler.
        /// </summary>
        private void RtfDocumentView_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
        }
    }
}
