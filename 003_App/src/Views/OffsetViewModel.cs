/*
 * Holds a forward/aft and port/starboard offset as a non-negative magnitude plus a direction enum,
 * and shows it both as a signed value and in display units. SetValues splits each signed input
 * into an enum, picked from the sign, and Math.Abs of the value; the signed getters put the sign
 * back, with Forward and Port as negative. The unit properties pass the stored magnitude through
 * DepthUnitConverter, and their setters change only the magnitude, not the direction.
 */
using LorroZo.Core;
using System;
using System.Collections.Generic;

namespace Views
{
    public sealed class OffsetViewModel : ViewModelBase2
    {
        public enum eForwardAft
        {
            Forward,
            Aft,
        }

        /// <summary>
        /// Both option lists are built on first access and then reused.
        /// </summary>
        private List<eForwardAft> forwardAftOptions;
        private List<ePortStarboard> portStarboardOptions;

        // Sets/Gets
        private eForwardAft forwardAft { get; set; }
        public ePortStarboard PortStarboard
        {
            get
            {
                return portStarboard;
            }

            set
            {
                portStarboard = value;
                OnPropertyChanged();
            }
        }

        public List<eForwardAft> ForwardAftOptions
        {
            get
            {
                return forwardAftOptions ?? (forwardAftOptions = new List<eForwardAft>()
                {
                    eForwardAft.Aft,
                    eForwardAft.Forward,
                });
            }
        }

        public List<ePortStarboard> PortStarboardOptions
        {
            get
            {
                return portStarboardOptions ?? (portStarboardOptions = new List<ePortStarboard>()
                {
                    ePortStarboard.Starboard,
                    ePortStarboard.Port
                });
            }
        }

        public double PortStarboardValue
        {
            get
            {
                // Example: a stored magnitude of 150 with Port selected returns -150, and with
                // Starboard returns 150.
                var multiplier = PortStarboard == ePortStarboard.Port ? -1d : 1;
                return ( _PortStarboardValue) * multiplier;
            }
        }

        public double ForwardAftValue
        {
            get
            {
                // Forward maps to negative, so a stored magnitude of 200 with Forward selected
                // returns -200.
                var multiplier = ForwardAft == eForwardAft.Forward ? -1d : 1;
                return (_ForwardAftValue) * multiplier;
            }
        }

        // Sets/Gets
        private double _PortStarboardValue { get; set; }
        private void SetPortStarboardValue(double t)
        {
            _PortStarboardValue = t;
        }
        private double _ForwardAftValue { get; set; }
        private void SetForwardAftValue(double t)
        {
            _ForwardAftValue = t;
        }
        public OffsetViewModel(double forwardAftValue, double portStarboardValue)
        {
            SetValues(forwardAftValue, portStarboardValue);
        }
        public void SetValues(double forwardAftValue, double portStarboardValue)
        {
            // Example: SetValues(-200, 35) gives Forward with 200 and Starboard with 35. A zero
            // input counts as Aft or Starboard, because only values below zero pick Forward or
            // Port.
            ForwardAft = forwardAftValue < 0 ? eForwardAft.Forward : eForwardAft.Aft;
            PortStarboard = portStarboardValue < 0 ? ePortStarboard.Port : ePortStarboard.Starboard;
            SetPortStarboardValue(Math.Abs(portStarboardValue));
            SetForwardAftValue(Math.Abs(forwardAftValue));
            // The magnitude setters raise no change events, so the signed values are announced
            // here once both magnitudes are stored.
            OnPropertyChanged(nameof(ForwardAftValue));
            OnPropertyChanged(nameof(PortStarboardValue));
        }
        public eForwardAft ForwardAft
        {
            get => forwardAft; set
            {
                forwardAft = value;
                OnPropertyChanged(nameof(ForwardAft));
            }
        }
        private ePortStarboard portStarboard;
        public string UnitsString
        {
            get
            {
                // Uses the same null argument as the format and convert calls below.
                return DepthUnitConverter.GetDepthSuffix(null);
            }
        }

        public double PortStarboardValueUnits
        {
            get { return DepthUnitConverter.FormatDepthValue(_PortStarboardValue, null); }
            set
            {
                // The entered value is passed through ToCentimetres before it is stored, while the
                // getter formats it back with FormatDepthValue; the sign still comes from
                // PortStarboard.
                SetPortStarboardValue(DepthUnitConverter.ToCentimetres(value, null));
                OnPropertyChanged(nameof(PortStarboardValue));
            }
        }

        public double ForwardAftValueUnits
        {
            get { return DepthUnitConverter.FormatDepthValue(_ForwardAftValue, null); }
            set
            {
                SetForwardAftValue(DepthUnitConverter.ToCentimetres(value, null));
                OnPropertyChanged(nameof(ForwardAftValue));
            }
        }
    }
}
