/*
 * Holds two position offsets, each split into a direction enum and a non-negative magnitude, and
 * recombines them into signed values. Negative offsets map to Forward and Starboard; zero or
 * positive offsets map to Aft and Port. Only direction changes raise property-change
 * notifications. Magnitudes change privately or through the unit-converting Units properties,
 * without notifying.
 */
using System.Collections.Generic;

namespace App.Commands
{
    public sealed class RelativePositionControl : ViewModelBase2
    {
        public enum ForwardAftPosition { Forward = 0, Aft = 1 }
        public enum PortStarboardSide { Port = 0, Starboard = 1 }

        private ForwardAftPosition forwardAft;
        private PortStarboardSide portStarboard;
        private List<ForwardAftPosition> forwardAftOptions;
        private List<PortStarboardSide> portStarboardOptions;
        private double portStarboardVal, forwardAftVal;

        /// <summary>
        /// For example, (-2.5, 3) gives Forward with magnitude 2.5 and Port with magnitude 3.
        /// ForwardAftValue then returns -2.5 and PortStarboardValue returns 3.
        /// </summary>
        public RelativePositionControl(double forwardAftOffset, double portStarboardOffset)
        {
            if (forwardAftOffset < 0)
                ForwardAft = ForwardAftPosition.Forward;
            else
                ForwardAft = ForwardAftPosition.Aft;

            if (portStarboardOffset < 0)
                PortStarboard = PortStarboardSide.Starboard;
            else
                PortStarboard = PortStarboardSide.Port;

            PortStarboardVal = System.Math.Abs(portStarboardOffset);
            ForwardAftVal = System.Math.Abs(forwardAftOffset);
        }

        public ForwardAftPosition ForwardAft
        {
            get { return forwardAft; }
            set
            {
                forwardAft = value;
                OnPropertyChanged("ForwardAft");
            }
        }

        public PortStarboardSide PortStarboard
        {
            get { return portStarboard; }
            set
            {
                portStarboard = value;
                OnPropertyChanged("PortStarboard");
            }
        }

        public List<ForwardAftPosition> ForwardAftOptions
        {
            get
            {
                // The list is built on first access and cached, so every call returns the same
                // instance. Aft is listed before Forward, unlike the enum's numeric order.
                if (forwardAftOptions == null)
                {
                    forwardAftOptions = new List<ForwardAftPosition>();
                    forwardAftOptions.Add(ForwardAftPosition.Aft);
                    forwardAftOptions.Add(ForwardAftPosition.Forward);
                }

                return forwardAftOptions;
            }
        }

        public List<PortStarboardSide> PortStarboardOptions
        {
            get
            {
                if (portStarboardOptions == null)
                {
                    portStarboardOptions = new List<PortStarboardSide>();
                    portStarboardOptions.Add(PortStarboardSide.Port);
                    portStarboardOptions.Add(PortStarboardSide.Starboard);
                }

                return portStarboardOptions;
            }
        }

        public double PortStarboardValue
        {
            get
            {
                // Starboard negates the magnitude, the inverse of the constructor's rule, so a
                // round trip restores the original signed offset.
                double sign = PortStarboard == PortStarboardSide.Starboard ? -1 : 1;
                return PortStarboardVal * sign;
            }
        }

        public double ForwardAftValue
        {
            get
            {
                // Forward is the negative direction here, mirroring the constructor.
                double sign = ForwardAft == ForwardAftPosition.Forward ? -1 : 1;
                return ForwardAftVal * sign;
            }
        }

        /// <summary>
        /// These setters raise no notification, so bindings to the signed or Units values do not
        /// refresh when a magnitude changes.
        /// </summary>
        private double PortStarboardVal
        {
            get { return portStarboardVal; }
            set { portStarboardVal = value; }
        }

        private double ForwardAftVal
        {
            get { return forwardAftVal; }
            set { forwardAftVal = value; }
        }

        public string UnitsString
        {
            // This uses the same eDepthUnitsSetting.Undefined argument as the conversions below,
            // so the letter matches the converted numbers.
            get { return DepthUnitsHelper.GetUnitsLetter(LorroZo.eDepthUnitsSetting.Undefined); }
        }

        /// <summary>
        /// The getter converts the stored inner-unit magnitude for display. The setter converts
        /// back and stores only the magnitude, leaving PortStarboard, and therefore the sign,
        /// unchanged.
        /// </summary>
        public double PortStarboardValueUnits
        {
            get { return DepthUnitsHelper.ConvertFromInnerUnits(PortStarboardVal, LorroZo.eDepthUnitsSetting.Undefined); }
            set { PortStarboardVal = DepthUnitsHelper.ConvertToInnerUnits(value, LorroZo.eDepthUnitsSetting.Undefined); }
        }

        /// <summary>
        /// This follows the same conversion pattern, applied to the fore-aft magnitude.
        /// </summary>
        public double ForwardAftValueUnits
        {
            get { return DepthUnitsHelper.ConvertFromInnerUnits(ForwardAftVal, LorroZo.eDepthUnitsSetting.Undefined); }
            set { ForwardAftVal = DepthUnitsHelper.ConvertToInnerUnits(value, LorroZo.eDepthUnitsSetting.Undefined); }
        }
    }
}
