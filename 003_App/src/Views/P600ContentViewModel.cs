/*
 * Wraps a set of CSV export options as an export operation. Its format description is read from
 * the application resources. A name field and several display flags can be set only by deriving
 * classes.
 */
using LorroZo.FileHandling;

namespace Views
{
    public class P600ContentViewModel : ExportOperation
    {
        readonly CSVExportOptions _options;

        public P600ContentViewModel(CSVExportOptions options)
        {
            _options = options;
        }

        public override string FormatDescription => LorroZo.Properties.Resources
    .P600ContentViewmodelFormatDescription;

        public CSVExportOptions Options => _options;

        /// <summary>
        /// The setters are protected, so only this class or a subclass can assign these. Nothing
        /// here assigns them, so they keep their defaults of null and false.
        /// </summary>
        public string NameField { get; protected set; }
        public bool ShowName { get; protected set; }
        public bool ShowHardness { get; protected set; }
        public bool ShowTime { get; protected set; }
        public bool ShowTideAdjust { get; protected set; }
        /// <summary>
        /// Writes nothing of its own; the CSV formats built on it write their rows.
        /// </summary>
        public override bool TryExport() => true;
    }
}
