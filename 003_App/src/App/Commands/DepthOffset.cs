/*
 * Holds a two-axis offset as a distance plus a side for each axis. A view can then show unsigned
 * distances with forward/aft and port/starboard pickers while callers still read signed values.
 * SetOffsets splits signed inputs into a side and an absolute distance, and ForwardAftValue and
 * PortStarboardValue put the sign back. The Units properties read and write the same stored
 * distances through the depth unit converter.
 */
using System.Collections.Generic;
using LorroZo;
using LorroZo.Core;

namespace App.Commands
{
	public sealed class DepthOffset : ViewModelBase
	{
		public DepthOffset(double vertOff, double horzOff)
		{
			SetOffsets(vertOff, horzOff);
		}

		/// <summary>
		/// A negative vertical offset means Forward and a negative horizontal offset means
		/// Starboard; zero maps to Aft and Port. Example: SetOffsets(-2.5, 3) stores Forward 2.5
		/// and Port 3, so ForwardAftValue is -2.5 and PortStarboardValue is 3.
		/// </summary>
		public void SetOffsets(double vertOff, double horzOff)
		{
			ForwardAft = vertOff < 0 ? ForwardAftPosition.Forward : ForwardAftPosition.Aft;
			PortStarboard = horzOff < 0 ? ePortStarboard.Starboard : ePortStarboard.Port;
			SetPortStarboardDistance(System.Math.Abs(horzOff));
			SetForwardAftDistance(System.Math.Abs(vertOff));
			OnPropertyChanged(nameof(ForwardAftValue));
			OnPropertyChanged(nameof(PortStarboardValue));
		}

		private ForwardAftPosition _forwardAft;
		private ePortStarboard _portStarboard;
		private List<ForwardAftPosition> _forwardAftOptions;
		private List<ePortStarboard> _portStarboardOptions;
		private double _portStarboardDistance;
		private double _forwardAftDistance;

		public ForwardAftPosition ForwardAft
		{
			get => _forwardAft;
			set
			{
				_forwardAft = value;
				OnPropertyChanged();
			}
		}

		public ePortStarboard PortStarboard
		{
			get => _portStarboard;
			set
			{ 
				_portStarboard = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The list is built on first read and then reused, so bindings always see the same list
		/// instance.
		/// </summary>
		public List<ForwardAftPosition> ForwardAftOptions => _forwardAftOptions ?? (_forwardAftOptions = new List<ForwardAftPosition>{ForwardAftPosition.Aft,ForwardAftPosition.Forward});
		
		public List<ePortStarboard> PortStarboardOptions => _portStarboardOptions ?? (_portStarboardOptions = new List<ePortStarboard>{ePortStarboard.Port,ePortStarboard.Starboard});

		public double PortStarboardValue
		{
			get
			{
				double val = PortStarboard == ePortStarboard.Starboard ? -1 : 1;
				return GetPortStarboardDistance() * val;
			}
		}

		public double ForwardAftValue
		{
			get
			{
				double val = ForwardAft == ForwardAftPosition.Forward ? -1 : 1;
				return GetForwardAftDistance() * val;
			}
		}

		private double GetPortStarboardDistance()
		{
			return _portStarboardDistance;
		}

		private void SetPortStarboardDistance(double value)
		{
			_portStarboardDistance = value;
		}

		private double GetForwardAftDistance()
		{
			return _forwardAftDistance;
		}

		private void SetForwardAftDistance(double value)
		{
			_forwardAftDistance = value;
		}

		public enum ForwardAftPosition {Forward,Aft}

		public string UnitsString => DepthUnitConverter.GetDepthSuffix(null);

		public double PortStarboardValueUnits
		{
			get => DepthUnitConverter.FormatDepthValue(GetPortStarboardDistance(), null);
			set
			{
				// The converter's ToCentimetres result is stored, so this setter and the getter
				// round-trip through the same stored distance.
				SetPortStarboardDistance((DepthUnitConverter.ToCentimetres(value, null)));
				OnPropertyChanged(nameof(PortStarboardValue));

			}
		}

		public double ForwardAftValueUnits
		{
			get => DepthUnitConverter.FormatDepthValue(GetForwardAftDistance() ,null);
			set
			{
				SetForwardAftDistance(DepthUnitConverter.ToCentimetres(value, null));
				OnPropertyChanged(nameof(ForwardAftValue));
			}
		}
	}
}
