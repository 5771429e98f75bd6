/*
 * Replays a recorded depth track point by point as if it came from a live device. Play starts the
 * chain, and each play_next step publishes to whichever of the three stored handlers are set: the
 * point's depth, its position with speed, and its heading. Each step then schedules the next on a
 * one-shot dispatcher timer whose delay is the recorded gap scaled by Speed. position_fix carries
 * the previous point between steps so heading and speed can be derived; on the first point after
 * construction both are 0. Pause stops the timer, and Reset rewinds the index only.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using LorroZo.Core.Geo.Operations;
using LorroZo.Core.Utils;
using LorroZo.Models;

public sealed class GpsTrackPlayer : ILiveTrackHolder, IHandlerStore
{
    private DeviceEventHandler m_changed_handler;
    private ValueEventHandler m_value_handler;
    private ViewEventHandler m_selected_handler;
	private GPSDepthTrack m_track;
	int m_playback_index;
	private DispatcherTimer m_timer;
	private DepthSample position_fix;
    private bool m_replaying;
    private int mSpeed;

    public GpsTrackPlayer(GPSDepthTrack track, int speed)
	{
        m_track = track;
        mSpeed = speed;
	}

    public DeviceEventHandler GetChangedHandler()
    {
        return m_changed_handler;
    }

    public void SetChangedHandler(DeviceEventHandler handler)
    {
        m_changed_handler = handler;
    }

    public ValueEventHandler GetHandler()
    {
        return m_value_handler;
    }

    public void SetHandler(ValueEventHandler handler)
    {
        m_value_handler = handler;
    }

    public ViewEventHandler GetSelectedHandler()
    {
        return m_selected_handler;
    }

    public void SetSelectedHandler(ViewEventHandler handler)
    {
        m_selected_handler = handler;
    }

	private void play_next()
	{
		// A DispatcherTimer keeps ticking until it is stopped, so stopping it here makes each
		// scheduled step fire once.
		if(m_timer != null)
            m_timer.Stop();

		if(m_track != null && m_playback_index < m_track.Track_points.Count)
		{
			var trackPoint = m_track.Track_points[m_playback_index++];

			if(GetHandler() != null)
			{
                var scaleArgs = new ScaleChangedEventArgs();
                scaleArgs.SetScaleFactor(trackPoint.GetDepth());
                GetHandler().Invoke(this, scaleArgs);
			}

            double heading = 0;
			double boatSpeed = 0;
			
			if(position_fix != null)
			{
                // Computes the initial great-circle bearing from the previous fix to this point,
                // in degrees clockwise from north; Atan2 returns it in the range -180 to 180.
                double delta_lon = MathUtils.to_radians(trackPoint.Longitude - position_fix.Longitude);
                double lat_1 = MathUtils.to_radians(position_fix.Latitude);
                double lat_2 = MathUtils.to_radians(trackPoint.Latitude);

                double bearing_y = (Math.Sin(delta_lon) * Math.Cos(lat_2));
                double bearing_x = (Math.Cos(lat_1) * Math.Sin(lat_2)) - (Math.Sin(lat_1) * Math.Cos(lat_2) * Math.Cos(delta_lon));
                heading = MathUtils.to_degrees(Math.Atan2(bearing_y, bearing_x));

                // Negative bearings are folded into 0 to 360: -90 becomes 270.
                if(heading < 0)
                {
                    heading =  360 - Math.Abs(heading);
                }

				// Order values are treated as milliseconds here and below. Points 2000 apart
				// covering 10 m give 5 m/s, which the knot factor turns into about 9.72.
				double duration = (trackPoint.GetOrder() - position_fix.GetOrder()) / 1000.0;
				double meters_per_second = DistanceCalculations.distance_point_to_point_metres(trackPoint.Latitude, trackPoint.Longitude, 
				                                                                    position_fix.Latitude, position_fix.Longitude)
				                   / duration;
				boatSpeed = meters_per_second * 1.94384449;
			}

            if(GetChangedHandler() != null)
			{
                var deviceArgs = new DeviceArgs { Time = DateTimeOffset.Now };
                deviceArgs.SetLatitude(trackPoint.Latitude);
                deviceArgs.SetLongitude(trackPoint.Longitude);
                deviceArgs.SetSpeed(boatSpeed);
                GetChangedHandler().Invoke(this, deviceArgs);
			}
            if(GetSelectedHandler() != null)
			{
                var depthArgs = new DepthChangedEventArgs();
                // The heading in degrees is carried in the depth field of these args.
                depthArgs.SetDepth(heading);
                GetSelectedHandler().Invoke(this, depthArgs);
			}

			if(m_playback_index < m_track.Track_points.Count)
			{
				// The delay is the gap to the next point, so a step is only scheduled while one
				// remains. The timer starts as soon as it is constructed and runs on the main
				// window's dispatcher.
				int ms_sep = m_track.Track_points[m_playback_index].GetOrder() - trackPoint.GetOrder();

				// Integer division: with a gap of 1500 and Speed 4, the delay is 375 ms. A Speed
				// of 0 plays at the recorded pace.
				m_timer = new DispatcherTimer(TimeSpan.FromMilliseconds((Speed != 0 ? ms_sep / Speed : ms_sep)), DispatcherPriority.Background, delegate
				{
					play_next();
				}, Application.Current.MainWindow.Dispatcher);
			}
			else
			{
				SetRunning(false);
			}
			// The current point becomes the reference for the next step's heading and speed.
			position_fix = trackPoint;
		}else
		{
			SetRunning(false);
		}
	}

    public void Play()
    {
        // Running is set before the first step, so an empty or finished track clears it again.
        SetRunning(true);
        play_next();
    }

    public void Pause()
    {
        if(m_timer != null)
            m_timer.Stop();

        SetRunning(false);
    }

    public bool IsRunning()
    {
        return m_replaying;
    }

    private void SetRunning(bool running)
    {
        m_replaying = running;
    }

    public void Reset()
    {
        m_playback_index = 0;
    }

    public int Speed
    {
        get { return mSpeed; }
        set { mSpeed = value; }
    }
}
