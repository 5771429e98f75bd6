/*
 * Builds the tick positions for a depth scale from a minimum depth, a maximum depth and a chosen
 * major interval. The constructor looks up the minor step for that interval in ScaleSteps, using
 * the current SettingsStore.DepthUnitsSetting. It then walks the range in minor steps, sorts each
 * step into the major or minor list and stores positions in centimetres. The lists are built once,
 * so a later change of units needs a new instance.
 */
using LorroZo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Views
{
    public sealed class DepthScale
    {
        /// <summary>
        /// Eight positions, 0 to 7, one for each entry in every ScaleSteps list and ScaleLabels
        /// array.
        /// </summary>
        public enum ScaleStep
        {
            Index0 = 0,
            Index1 = 1,
            Index2 = 2,
            Index3 = 3,
            Index4 = 4,
            Index5 = 5,
            Index6 = 6,
            Index7 = 7
        }

        private readonly float _minDepth;
        private readonly float _maxDepth;
        private readonly float _majorInterval;
        /// <summary>
        /// Both tick lists hold centimetre positions; CalculateIntervals replaces them with fresh
        /// empty lists before filling them.
        /// </summary>
        private List<float> _minorIntervals;
        private List<float> _majorIntervals;

        /// <summary>
        /// Pairs of (major interval, minor step) in the setting's units: English 25 ft has minor
        /// ticks every 5 ft, and Metric 3 m every 0.75 m.
        /// </summary>
        public static Dictionary<eDepthUnitsSetting, List<Tuple<float, float>>> ScaleSteps =
            new Dictionary<eDepthUnitsSetting, List<Tuple<float, float>>>
        {
            {eDepthUnitsSetting.English, new List<Tuple<float, float>>{
                new Tuple<float, float>(1f,.25f),
                new Tuple<float, float>(3,1),
                new Tuple<float, float>(5,1),
                new Tuple<float, float>(10,2),
                new Tuple<float, float>(25,5),
                new Tuple<float, float>(50,10),
                new Tuple<float, float>(100,20),
                new Tuple<float, float>(200,40),
            }},
            {eDepthUnitsSetting.Metric, new List<Tuple<float, float>>{
                new Tuple<float, float>(.5f,.125f),
                new Tuple<float, float>(1,.25f),
                new Tuple<float, float>(2,.5f),
                new Tuple<float, float>(3,.75f),
                new Tuple<float, float>(5,1),
                new Tuple<float, float>(10,2),
                new Tuple<float, float>(25,5),
                new Tuple<float, float>(50,10),
            }}
        };
        /// <summary>
        /// Parallel to ScaleSteps index for index, with each label written minor/major: ".25/1 ft"
        /// matches the pair (1, .25).
        /// </summary>
        public static Dictionary<eDepthUnitsSetting, string[]> ScaleLabels =
            new Dictionary<eDepthUnitsSetting, string[]>
        {
            {eDepthUnitsSetting.English, new[]{".25/1 ft", "1/3 ft", "1/5 ft", "2/10 ft", "5/25 ft", "10/50 ft", "20/100 ft","40/200 ft" } },
            {eDepthUnitsSetting.Metric, new[]{".125/0.5 m", ".25/1 m", ".5/2 m", ".75/3 m", "1/5 m", "2/10 m", "5/25 m", "10/50 m" } },
        };
        /// <summary>
        /// majorInterval must equal a major value listed in ScaleSteps for the current units
        /// setting, otherwise construction throws.
        /// </summary>
        public DepthScale(float min, float max, float majorInterval)
        {
            this._minDepth = min;
            this._maxDepth = max;
            this._majorInterval = majorInterval;
            CalculateIntervals();
        }

        /// <summary>
        /// These bounds match the eight entries in each ScaleSteps list, ScaleLabels array and
        /// ScaleStep value.
        /// </summary>
        public static int GetMinIndex()
        {
            return 0;
        }

        public static int GetMaxIndex()
        {
            return 7;
        }

        /// <summary>
        /// Returns the field's own list, not a copy, and CalculateIntervals adds to it through this
        /// getter.
        /// </summary>
        public List<float> GetMajorTicks()
        {
            return _majorIntervals;
        }

        private void SetMajorIntervals(List<float> value)
        {
            _majorIntervals = value;
        }

        public List<float> GetMinorTicks()
        {
            return _minorIntervals;
        }

        private void SetMinorIntervals(List<float> value)
        {
            _minorIntervals = value;
        }

        /// <summary>
        /// Finds the minor step whose major value is within 0.000001 of majorInterval, so small
        /// float error still matches: English 50 gives 10, while 30 has no entry and throws.
        /// </summary>
        private float MinorInterval(eDepthUnitsSetting depthUnits, float majorInterval)
        {
            var valueInterval = ScaleSteps[depthUnits].FirstOrDefault(x => Math.Abs(x.Item1 - majorInterval) < 0.000001f);
            if (valueInterval == null)
                throw new Exception(string.Format("No minor interval defined for major interval {0}", majorInterval));

            return valueInterval.Item2;
        }

        private void CalculateIntervals()
        {
            SetMajorIntervals(new List<float>());
            SetMinorIntervals(new List<float>());
            // Despite its name, this local holds the minor step, which is the loop's stride.
            float majorInterval = this.MinorInterval(SettingsStore.DepthUnitsSetting, this._majorInterval);
            double minDepth = DepthUnitConverter.FormatDepthValue(_minDepth, null);
            double maxDepth = DepthUnitConverter.FormatDepthValue(this._maxDepth, null);
            // Starts at the first step multiple above minDepth: a minimum of 7 with a step of 2
            // gives 2 + (int)3.5 * 2 = 8.
            float increment = majorInterval + (int)(minDepth / majorInterval) * majorInterval;
            for (float x = increment; x <= maxDepth; x += majorInterval)
            {
                // The small offset lets values that float addition left just under a multiple of
                // the major interval still count: with major 10 and step 2, x = 10 becomes a major
                // tick and 8 and 12 minor ones.
                if ((Math.Abs(x) + 0.00001) % _majorInterval < 0.0001)
                {
                    // Positions go back to centimetres, the unit both tick lists hold.
                    GetMajorTicks().Add((float)DepthUnitConverter.ToCentimetres(x, null));
                    continue;
                }
                GetMinorTicks().Add((float)DepthUnitConverter.ToCentimetres(x, null));
            }
        }
    }
}
