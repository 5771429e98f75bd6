/// <summary>
/// Presents a GPS depth track's water level offset, which is stored in centimetres, as a depth in
/// display units. A listener registered with the global event hub raises three change notifications
/// when the offset changes elsewhere. Setting Depth converts the value back to centimetres, writes
/// it to the track, persists it through a serializer on the workspace database, and then notifies.
/// </summary>
public sealed class WaterLevelOffsetViewModel : ViewModelBase2
{
    private readonly LorroZo.Models.GPSDepthTrack track;
    private readonly WeakEventListener<System.EventArgs> waterLevelOffsetListener;

    public WaterLevelOffsetViewModel(LorroZo.Models.GPSDepthTrack depthTrack)
    {
        track = depthTrack;
        waterLevelOffsetListener = new WeakEventListener<System.EventArgs>(new System.EventHandler<System.EventArgs>(OnWaterLevelOffsetChanged));
        GlobalEventHub.Register2(waterLevelOffsetListener);
    }
    private void OnWaterLevelOffsetChanged(object sender, System.EventArgs e)
    {
        OnPropertyChanged(StringTable.Lookup(303947538));
        OnPropertyChanged(StringTable.Lookup(303852043));
        OnPropertyChanged(StringTable.Lookup(303868347));
    }
    public double Depth 
    {
        get
        {
            return DepthUnitConverter.FormatDepthValue(track.WaterLevelOffset_cm, null);
        }

        set
        {
             // The value is stored as float centimetres and saved before any notification goes
             // out.
             track.WaterLevelOffset_cm = (float)DepthUnitConverter.ToCentimetres(value, null);
            
            var service = new LorroZo.Models.Serialization.GPSDepthTrackSerializer(WorkspaceManager.Instance.DB);

            service.UpdateWaterLevelOffset(track);

            OnPropertyChanged(StringTable.Lookup(303947538));
            OnPropertyChanged(StringTable.Lookup(303868347));
        }
    }

    public string DepthSuffix
    {
        get
        {
            return DepthUnitConverter.GetDepthSuffix(null);
        }
    }

    public double SliderIncrement 
    {
        get
        {
            // Slider step in display units: 0.5 for English units and 0.25 otherwise.
            if (SettingsStore.DepthUnitsSetting == LorroZo.eDepthUnitsSetting.English) 
            { 
                return 0.5; 
            }
            return 0.25;
        }
    }
}
