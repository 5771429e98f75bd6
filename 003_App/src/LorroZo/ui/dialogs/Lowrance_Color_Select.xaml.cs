/*
 * Holds one process-wide table of lowrance_color entries and serves it to a color-picking dialog
 * and to other code that needs to resolve a color id. The static constructor fills allColors once,
 * before any member runs. The entries are built in three runs, created with Common, Indigo and
 * NOS. Instance members let a view bind to the full list, or to Indigo and Common subsets that are
 * filtered from allColors on first read and then cached in static fields shared by every instance.
 * A selection comes in through the constructor or SelectColorById and goes out through
 * SelectedColor, whose setter raises a change notification. The static GetColorById, GetBrushById
 * and GetMediaColorById look up the same table without needing an instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using LorroZo.FileHandling.Lowrance;

namespace LorroZo.ui.dialogs
{
    /// <summary>
    /// View model whose only instance state is the current selection; the color lists and their
    /// caches are static, so every dialog instance reads and shares the same lists.
    /// </summary>
    public sealed class LowranceColorSelectViewModel : ViewModelBase2
    {
        /// <summary>
        /// Master table assigned by InitializeColors; every list property and id lookup reads it,
        /// and its order (the Common run, then Indigo, then NOS) is the order Colors shows and the
        /// filtered subsets keep.
        /// </summary>
        private static List<lowrance_color> allColors;
        /// <summary>
        /// Cache behind IndigoColors; it stays null until the first read, then that one list is
        /// returned to every instance for the rest of the process.
        /// </summary>
        private static List<lowrance_color> indigoColors;
        /// <summary>
        /// Cache behind CommonColors, filled on first read the same way as indigoColors and shared
        /// by all instances afterwards.
        /// </summary>
        private static List<lowrance_color> commonColors;
        /// <summary>
        /// Per-instance selection; it stays null until the constructor or SelectColorById assigns a
        /// match, and SelectColorById can set it back to null.
        /// </summary>
        private lowrance_color selectedColor;

        /// <summary>
        /// The runtime runs this once, before the first instance is created or any static member is
        /// used, so allColors is already filled when any getter or lookup reads it.
        /// </summary>
        static LowranceColorSelectViewModel()
        {
            InitializeColors();
        }

        /// <summary>
        /// Compares the stored Lowrance color setting with NOS on every read, so it follows setting
        /// changes; the getter itself raises no change notification when that setting changes.
        /// </summary>
        public bool HDSCompatibility => SettingsStore.GetLowranceColor() == eLowranceColor.NOS;
        /// <summary>
        /// Yields NOSColors, which is the whole allColors list with all three runs, not only the
        /// entries created with NOS; the constructor searches this list for its starting selection.
        /// </summary>
        public List<lowrance_color> Colors
        {
            get
            {
                SettingsStore.GetLowranceColor();
                return this.NOSColors;
            }
        }

        /// <summary>
        /// Returns the shared master list itself, so a caller that adds or removes items through it
        /// changes what every id lookup and every instance sees.
        /// </summary>
        public List<lowrance_color> NOSColors => allColors;
        /// <summary>
        /// Keeps entries whose Compatibility is Indigo or equals default(eLowranceColor), the
        /// enum's zero value, in table order; which other entries the zero value brings in depends
        /// on how the enum is declared.
        /// </summary>
        public List<lowrance_color> IndigoColors
        {
            get
            {
                // Later reads return the cached list, so the filter over allColors runs once per
                // process rather than on each binding.
                if (indigoColors != null)
                    return indigoColors;
                indigoColors = new List<lowrance_color>();
                foreach (lowrance_color lowranceColor in allColors.Where<lowrance_color>(c => c.Compatibility == default(eLowranceColor) || c.Compatibility == eLowranceColor.Indigo))
                    indigoColors.Add(lowranceColor);
                return indigoColors;
            }
        }

        /// <summary>
        /// Same lazy, cached pattern as IndigoColors, but the filter matches Compatibility equal to
        /// Common only, with no zero-value case.
        /// </summary>
        public List<lowrance_color> CommonColors
        {
            get
            {
                // Once built, the list is reused as is, so it reflects allColors as it was at the
                // first read.
                if (commonColors != null)
                    return commonColors;
                commonColors = new List<lowrance_color>();
                foreach (lowrance_color lowranceColor in allColors.Where<lowrance_color>(c => c.Compatibility == eLowranceColor.Common))
                    commonColors.Add(lowranceColor);
                return commonColors;
            }
        }

        /// <summary>
        /// The current choice for the dialog. The setter raises the notification on every
        /// assignment, even when the same entry is assigned again. It also accepts null, which
        /// SelectColorById assigns when no id matches.
        /// </summary>
        public lowrance_color SelectedColor
        {
            get => selectedColor;
            set
            {
                selectedColor = value;
                // The property name passed to OnPropertyChanged is fetched from StringTable.Lookup
                // on each assignment, so bindings update only if that lookup yields the name they
                // listen for.
                this.OnPropertyChanged(StringTable.Lookup(303945107));
            }
        }

        /// <summary>
        /// A null id returns at once, leaving SelectedColor null with no notification. Otherwise
        /// the first entry in Colors with that Id is selected through the setter, which notifies.
        /// An id with no match also leaves it null and silent. Example: passing 44 selects the
        /// Indigo entry with id 44; passing 35 selects nothing, because no entry has an id from 31
        /// to 38.
        /// </summary>
        public LowranceColorSelectViewModel(int? colorId)
        {
            if (!colorId.HasValue)
                return;
            // The break stops after the first match, which gives the same result as the
            // FirstOrDefault call in SelectColorById.
            foreach (lowrance_color lowranceColor in this.Colors.Where<lowrance_color>(c => c.Id == colorId.Value))
            {
                this.SelectedColor = lowranceColor;
                break;
            }
        }

        /// <summary>
        /// A null argument returns early and keeps the current selection. A non-null id that
        /// matches nothing assigns null and still notifies, which clears any earlier choice. For
        /// example, SelectColorById(38) clears it, because the table has no id 38. This differs
        /// from the constructor, which leaves the selection untouched on a miss.
        /// </summary>
        public void SelectColorById(int? colorId)
        {
            int? nullable1 = colorId;
            if (!nullable1.HasValue)
                return;
            // Searches allColors directly, the same list Colors returns, so the constructor and
            // this method agree on which entry an id selects.
            this.SelectedColor = allColors.FirstOrDefault<lowrance_color>(c => c.Id == nullable1.Value);
        }

        /// <summary>
        /// Returns the first entry with the id, or null when none matches; callers that need a
        /// value even on a miss can use GetMediaColorById.
        /// </summary>
        public static lowrance_color GetColorById(int colorId) => allColors.FirstOrDefault<lowrance_color>(c => c.Id == colorId);

        /// <summary>
        /// The null-conditional turns an unknown id into a null Brush instead of an exception, so
        /// callers must handle null before using the result.
        /// </summary>
        public static Brush GetBrushById(int colorId) => allColors.FirstOrDefault<lowrance_color>(c => c.Id == colorId)?.BackgroundBrush;

        /// <summary>
        /// Returns the entry's Color when the id is found and System.Windows.Media.Colors.Black
        /// otherwise, so callers get a value even on a miss. For example, GetMediaColorById(999)
        /// returns Black, because the largest id in the table is 253.
        /// </summary>
        public static System.Windows.Media.Color GetMediaColorById(int colorId)
        {
            lowrance_color lowranceColor = allColors.FirstOrDefault<lowrance_color>(c => c.Id == colorId);
            return lowranceColor != null ? lowranceColor.Color : System.Windows.Media.Colors.Black;
        }

        /// <summary>
        /// Builds the table in three runs. The first has ids 0 through 30 with Common. The second
        /// is a sparse set from 40 to 248 with Indigo. The third is the NOS run from 39 to 253,
        /// which skips each id the Indigo run uses, for example 40 to 44, 50 and 248, so each id in
        /// the table as built appears once. The second constructor argument is passed through
        /// unchanged. Lookups take the first match in list order, so a new entry that repeats an
        /// existing id would be hidden by the earlier one.
        /// </summary>
        private static void InitializeColors()
        {
            // Assigning a new list replaces the whole table, but the cached Indigo and Common
            // lists are not rebuilt. This must therefore run before either subset is first read,
            // which the static constructor guarantees.
            allColors = new List<lowrance_color>
            {
                new lowrance_color(0, 0, eLowranceColor.Common),
                new lowrance_color(1, 128, eLowranceColor.Common),
                new lowrance_color(2, 32768, eLowranceColor.Common),
                new lowrance_color(3, 32896, eLowranceColor.Common),
                new lowrance_color(4, 8388608, eLowranceColor.Common),
                new lowrance_color(5, 8388736, eLowranceColor.Common),
                new lowrance_color(6, 8421376, eLowranceColor.Common),
                new lowrance_color(7, 12632256, eLowranceColor.Common),
                new lowrance_color(8, 8421504, eLowranceColor.Common),
                new lowrance_color(9, 255, eLowranceColor.Common),
                new lowrance_color(10, 65280, eLowranceColor.Common),
                new lowrance_color(11, 65535, eLowranceColor.Common),
                new lowrance_color(12, 16711680, eLowranceColor.Common),
                new lowrance_color(13, 16711935, eLowranceColor.Common),
                new lowrance_color(14, 16776960, eLowranceColor.Common),
                new lowrance_color(15, 16777215, eLowranceColor.Common),
                new lowrance_color(16, 9226495, eLowranceColor.Common),
                new lowrance_color(17, 11858100, eLowranceColor.Common),
                new lowrance_color(18, 16763080, eLowranceColor.Common),
                new lowrance_color(19, 16744448, eLowranceColor.Common),
                new lowrance_color(20, 16770710, eLowranceColor.Common),
                new lowrance_color(21, 16777152, eLowranceColor.Common),
                new lowrance_color(22, 14745520, eLowranceColor.Common),
                new lowrance_color(23, 16777056, eLowranceColor.Common),
                new lowrance_color(24, 13684800, eLowranceColor.Common),
                new lowrance_color(25, 8453984, eLowranceColor.Common),
                new lowrance_color(26, 64, eLowranceColor.Common),
                new lowrance_color(27, 16384, eLowranceColor.Common),
                new lowrance_color(28, 8418118, eLowranceColor.Common),
                new lowrance_color(29, 4210688, eLowranceColor.Common),
                new lowrance_color(30, 4194304, eLowranceColor.Common),
                new lowrance_color(40, 51, eLowranceColor.Indigo),
                new lowrance_color(41, 102, eLowranceColor.Indigo),
                new lowrance_color(42, 153, eLowranceColor.Indigo),
                new lowrance_color(43, 204, eLowranceColor.Indigo),
                new lowrance_color(44, 255, eLowranceColor.Indigo),
                new lowrance_color(50, 13311, eLowranceColor.Indigo),
                new lowrance_color(56, 26367, eLowranceColor.Indigo),
                new lowrance_color(62, 39423, eLowranceColor.Indigo),
                new lowrance_color(68, 52479, eLowranceColor.Indigo),
                new lowrance_color(74, 65535, eLowranceColor.Indigo),
                new lowrance_color(125, 6710886, eLowranceColor.Indigo),
                new lowrance_color(131, 6723942, eLowranceColor.Indigo),
                new lowrance_color(134, 6724095, eLowranceColor.Indigo),
                new lowrance_color(143, 6750054, eLowranceColor.Indigo),
                new lowrance_color(160, 10053171, eLowranceColor.Indigo),
                new lowrance_color(168, 10066329, eLowranceColor.Indigo),
                new lowrance_color(174, 10079385, eLowranceColor.Indigo),
                new lowrance_color(176, 10079487, eLowranceColor.Indigo),
                new lowrance_color(193, 13382604, eLowranceColor.Indigo),
                new lowrance_color(210, 13421721, eLowranceColor.Indigo),
                new lowrance_color(218, 13434879, eLowranceColor.Indigo),
                new lowrance_color(226, 16724787, eLowranceColor.Indigo),
                new lowrance_color(233, 16737894, eLowranceColor.Indigo),
                new lowrance_color(239, 16750950, eLowranceColor.Indigo),
                new lowrance_color(248, 16764159, eLowranceColor.Indigo),
                new lowrance_color(39, 0, eLowranceColor.NOS),
                new lowrance_color(45, 13056, eLowranceColor.NOS),
                new lowrance_color(46, 13107, eLowranceColor.NOS),
                new lowrance_color(47, 13158, eLowranceColor.NOS),
                new lowrance_color(48, 13209, eLowranceColor.NOS),
                new lowrance_color(49, 13260, eLowranceColor.NOS),
                new lowrance_color(51, 26112, eLowranceColor.NOS),
                new lowrance_color(52, 26163, eLowranceColor.NOS),
                new lowrance_color(53, 26214, eLowranceColor.NOS),
                new lowrance_color(54, 26265, eLowranceColor.NOS),
                new lowrance_color(55, 26316, eLowranceColor.NOS),
                new lowrance_color(57, 39168, eLowranceColor.NOS),
                new lowrance_color(58, 39219, eLowranceColor.NOS),
                new lowrance_color(59, 39270, eLowranceColor.NOS),
                new lowrance_color(60, 39321, eLowranceColor.NOS),
                new lowrance_color(61, 39372, eLowranceColor.NOS),
                new lowrance_color(63, 52224, eLowranceColor.NOS),
                new lowrance_color(64, 52275, eLowranceColor.NOS),
                new lowrance_color(65, 52326, eLowranceColor.NOS),
                new lowrance_color(66, 52377, eLowranceColor.NOS),
                new lowrance_color(67, 52428, eLowranceColor.NOS),
                new lowrance_color(70, 65331, eLowranceColor.NOS),
                new lowrance_color(71, 65382, eLowranceColor.NOS),
                new lowrance_color(72, 65433, eLowranceColor.NOS),
                new lowrance_color(73, 65484, eLowranceColor.NOS),
                new lowrance_color(75, 3342336, eLowranceColor.NOS),
                new lowrance_color(76, 3342387, eLowranceColor.NOS),
                new lowrance_color(77, 3342438, eLowranceColor.NOS),
                new lowrance_color(78, 3342489, eLowranceColor.NOS),
                new lowrance_color(79, 3342540, eLowranceColor.NOS),
                new lowrance_color(80, 3342591, eLowranceColor.NOS),
                new lowrance_color(81, 3355392, eLowranceColor.NOS),
                new lowrance_color(82, 3355443, eLowranceColor.NOS),
                new lowrance_color(83, 3355494, eLowranceColor.NOS),
                new lowrance_color(84, 3355545, eLowranceColor.NOS),
                new lowrance_color(85, 3355596, eLowranceColor.NOS),
                new lowrance_color(86, 3355647, eLowranceColor.NOS),
                new lowrance_color(87, 3368448, eLowranceColor.NOS),
                new lowrance_color(88, 3368499, eLowranceColor.NOS),
                new lowrance_color(89, 3368550, eLowranceColor.NOS),
                new lowrance_color(90, 3368601, eLowranceColor.NOS),
                new lowrance_color(91, 3368652, eLowranceColor.NOS),
                new lowrance_color(92, 3368703, eLowranceColor.NOS),
                new lowrance_color(93, 3381504, eLowranceColor.NOS),
                new lowrance_color(94, 3381555, eLowranceColor.NOS),
                new lowrance_color(95, 3381606, eLowranceColor.NOS),
                new lowrance_color(96, 3381657, eLowranceColor.NOS),
                new lowrance_color(97, 3381708, eLowranceColor.NOS),
                new lowrance_color(98, 3381759, eLowranceColor.NOS),
                new lowrance_color(99, 3394560, eLowranceColor.NOS),
                new lowrance_color(100, 3394611, eLowranceColor.NOS),
                new lowrance_color(101, 3394662, eLowranceColor.NOS),
                new lowrance_color(102, 3394713, eLowranceColor.NOS),
                new lowrance_color(103, 3394764, eLowranceColor.NOS),
                new lowrance_color(104, 3394815, eLowranceColor.NOS),
                new lowrance_color(105, 3407616, eLowranceColor.NOS),
                new lowrance_color(106, 3407667, eLowranceColor.NOS),
                new lowrance_color(107, 3407718, eLowranceColor.NOS),
                new lowrance_color(108, 3407769, eLowranceColor.NOS),
                new lowrance_color(109, 3407820, eLowranceColor.NOS),
                new lowrance_color(110, 3407871, eLowranceColor.NOS),
                new lowrance_color(111, 6684672, eLowranceColor.NOS),
                new lowrance_color(112, 6684723, eLowranceColor.NOS),
                new lowrance_color(113, 6684774, eLowranceColor.NOS),
                new lowrance_color(114, 6684825, eLowranceColor.NOS),
                new lowrance_color(115, 6684876, eLowranceColor.NOS),
                new lowrance_color(116, 6684927, eLowranceColor.NOS),
                new lowrance_color(117, 6697728, eLowranceColor.NOS),
                new lowrance_color(118, 6697779, eLowranceColor.NOS),
                new lowrance_color(119, 6697830, eLowranceColor.NOS),
                new lowrance_color(120, 6697881, eLowranceColor.NOS),
                new lowrance_color(121, 6697932, eLowranceColor.NOS),
                new lowrance_color(122, 6697983, eLowranceColor.NOS),
                new lowrance_color(123, 6710784, eLowranceColor.NOS),
                new lowrance_color(124, 6710835, eLowranceColor.NOS),
                new lowrance_color(126, 6710937, eLowranceColor.NOS),
                new lowrance_color(127, 6710988, eLowranceColor.NOS),
                new lowrance_color(128, 6711039, eLowranceColor.NOS),
                new lowrance_color(129, 6723840, eLowranceColor.NOS),
                new lowrance_color(130, 6723891, eLowranceColor.NOS),
                new lowrance_color(132, 6723993, eLowranceColor.NOS),
                new lowrance_color(133, 6724044, eLowranceColor.NOS),
                new lowrance_color(135, 6736896, eLowranceColor.NOS),
                new lowrance_color(136, 6736947, eLowranceColor.NOS),
                new lowrance_color(137, 6736998, eLowranceColor.NOS),
                new lowrance_color(138, 6737049, eLowranceColor.NOS),
                new lowrance_color(139, 6737100, eLowranceColor.NOS),
                new lowrance_color(140, 6737151, eLowranceColor.NOS),
                new lowrance_color(141, 6749952, eLowranceColor.NOS),
                new lowrance_color(142, 6750003, eLowranceColor.NOS),
                new lowrance_color(144, 6750105, eLowranceColor.NOS),
                new lowrance_color(145, 6750156, eLowranceColor.NOS),
                new lowrance_color(146, 6750207, eLowranceColor.NOS),
                new lowrance_color(147, 10027008, eLowranceColor.NOS),
                new lowrance_color(148, 10027059, eLowranceColor.NOS),
                new lowrance_color(149, 10027110, eLowranceColor.NOS),
                new lowrance_color(150, 10027161, eLowranceColor.NOS),
                new lowrance_color(151, 10027212, eLowranceColor.NOS),
                new lowrance_color(152, 10027263, eLowranceColor.NOS),
                new lowrance_color(153, 10040064, eLowranceColor.NOS),
                new lowrance_color(154, 10040115, eLowranceColor.NOS),
                new lowrance_color(155, 10040166, eLowranceColor.NOS),
                new lowrance_color(156, 10040217, eLowranceColor.NOS),
                new lowrance_color(157, 10040268, eLowranceColor.NOS),
                new lowrance_color(158, 10040319, eLowranceColor.NOS),
                new lowrance_color(159, 10053120, eLowranceColor.NOS),
                new lowrance_color(161, 10053222, eLowranceColor.NOS),
                new lowrance_color(162, 10053273, eLowranceColor.NOS),
                new lowrance_color(163, 10053324, eLowranceColor.NOS),
                new lowrance_color(164, 10053375, eLowranceColor.NOS),
                new lowrance_color(165, 10066176, eLowranceColor.NOS),
                new lowrance_color(166, 10066227, eLowranceColor.NOS),
                new lowrance_color(167, 10066278, eLowranceColor.NOS),
                new lowrance_color(169, 10066380, eLowranceColor.NOS),
                new lowrance_color(170, 10066431, eLowranceColor.NOS),
                new lowrance_color(171, 10079232, eLowranceColor.NOS),
                new lowrance_color(172, 10079283, eLowranceColor.NOS),
                new lowrance_color(173, 10079334, eLowranceColor.NOS),
                new lowrance_color(175, 10079436, eLowranceColor.NOS),
                new lowrance_color(177, 10092288, eLowranceColor.NOS),
                new lowrance_color(178, 10092339, eLowranceColor.NOS),
                new lowrance_color(179, 10092390, eLowranceColor.NOS),
                new lowrance_color(180, 10092441, eLowranceColor.NOS),
                new lowrance_color(181, 10092492, eLowranceColor.NOS),
                new lowrance_color(182, 10092543, eLowranceColor.NOS),
                new lowrance_color(183, 13369344, eLowranceColor.NOS),
                new lowrance_color(184, 13369395, eLowranceColor.NOS),
                new lowrance_color(185, 13369446, eLowranceColor.NOS),
                new lowrance_color(186, 13369497, eLowranceColor.NOS),
                new lowrance_color(187, 13369548, eLowranceColor.NOS),
                new lowrance_color(188, 13369599, eLowranceColor.NOS),
                new lowrance_color(189, 13382400, eLowranceColor.NOS),
                new lowrance_color(190, 13382451, eLowranceColor.NOS),
                new lowrance_color(191, 13382502, eLowranceColor.NOS),
                new lowrance_color(192, 13382553, eLowranceColor.NOS),
                new lowrance_color(194, 13382655, eLowranceColor.NOS),
                new lowrance_color(195, 13395456, eLowranceColor.NOS),
                new lowrance_color(196, 13395507, eLowranceColor.NOS),
                new lowrance_color(197, 13395558, eLowranceColor.NOS),
                new lowrance_color(198, 13395609, eLowranceColor.NOS),
                new lowrance_color(199, 13395660, eLowranceColor.NOS),
                new lowrance_color(200, 13395711, eLowranceColor.NOS),
                new lowrance_color(201, 13408512, eLowranceColor.NOS),
                new lowrance_color(202, 13408563, eLowranceColor.NOS),
                new lowrance_color(203, 13408614, eLowranceColor.NOS),
                new lowrance_color(204, 13408665, eLowranceColor.NOS),
                new lowrance_color(205, 13408716, eLowranceColor.NOS),
                new lowrance_color(206, 13408767, eLowranceColor.NOS),
                new lowrance_color(207, 13421568, eLowranceColor.NOS),
                new lowrance_color(208, 13421619, eLowranceColor.NOS),
                new lowrance_color(209, 13421670, eLowranceColor.NOS),
                new lowrance_color(211, 13421772, eLowranceColor.NOS),
                new lowrance_color(212, 13421823, eLowranceColor.NOS),
                new lowrance_color(213, 13434624, eLowranceColor.NOS),
                new lowrance_color(214, 13434675, eLowranceColor.NOS),
                new lowrance_color(215, 13434726, eLowranceColor.NOS),
                new lowrance_color(216, 13434777, eLowranceColor.NOS),
                new lowrance_color(217, 13434828, eLowranceColor.NOS),
                new lowrance_color(220, 16711731, eLowranceColor.NOS),
                new lowrance_color(221, 16711782, eLowranceColor.NOS),
                new lowrance_color(222, 16711833, eLowranceColor.NOS),
                new lowrance_color(223, 16711884, eLowranceColor.NOS),
                new lowrance_color(225, 16724736, eLowranceColor.NOS),
                new lowrance_color(227, 16724838, eLowranceColor.NOS),
                new lowrance_color(228, 16724889, eLowranceColor.NOS),
                new lowrance_color(229, 16724940, eLowranceColor.NOS),
                new lowrance_color(230, 16724991, eLowranceColor.NOS),
                new lowrance_color(231, 16737792, eLowranceColor.NOS),
                new lowrance_color(232, 16737843, eLowranceColor.NOS),
                new lowrance_color(234, 16737945, eLowranceColor.NOS),
                new lowrance_color(235, 16737996, eLowranceColor.NOS),
                new lowrance_color(236, 16738047, eLowranceColor.NOS),
                new lowrance_color(237, 16750848, eLowranceColor.NOS),
                new lowrance_color(238, 16750899, eLowranceColor.NOS),
                new lowrance_color(240, 16751001, eLowranceColor.NOS),
                new lowrance_color(241, 16751052, eLowranceColor.NOS),
                new lowrance_color(242, 16751103, eLowranceColor.NOS),
                new lowrance_color(243, 16763904, eLowranceColor.NOS),
                new lowrance_color(244, 16763955, eLowranceColor.NOS),
                new lowrance_color(245, 16764006, eLowranceColor.NOS),
                new lowrance_color(246, 16764057, eLowranceColor.NOS),
                new lowrance_color(247, 16764108, eLowranceColor.NOS),
                new lowrance_color(249, 16776960, eLowranceColor.NOS),
                new lowrance_color(250, 16777011, eLowranceColor.NOS),
                new lowrance_color(251, 16777062, eLowranceColor.NOS),
                new lowrance_color(252, 16777113, eLowranceColor.NOS),
                new lowrance_color(253, 16777164, eLowranceColor.NOS)
            };
        }
    }
}
