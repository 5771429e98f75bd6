/*
 * Exposes one GPSSounderProfile for data binding: each property getter reads the profile and each
 * setter writes back to it and then raises a change notification. Keel offset and water
 * temperature pass through DepthUnitConverter, so the bound value is in display units while the
 * profile holds the stored form. A child offset view model mirrors the two transducer offsets, and
 * its PropertyChanged handler copies both values back into the current profile. Replacing
 * EquipmentProfile pushes the new offsets into that child and re-notifies every profile-backed
 * property it lists. The edit and delete commands pass this instance to the optional controller.
 */
using LorroZo.Models;
using System.Windows.Input;

public sealed class EquipmentProfileViewModel : ViewModelBase
{
    private readonly EquipmentProfilesViewModel _controller;
    private string titleValue;
    private Views.OffsetViewModel _transducerViewModel;
    private GPSSounderProfile _sounderProfile;

    public EquipmentProfileViewModel(GPSSounderProfile sounderProfile, EquipmentProfilesViewModel controller = null)
    {
        _controller = controller;
        // The offset view model must exist before EquipmentProfile is assigned on the next line,
        // because that setter calls SetValues on it and would otherwise throw a
        // NullReferenceException.
        TransducerLocationOffsetViewModel = new Views.OffsetViewModel(sounderProfile.TransducerForwardAftCM, sounderProfile.TransducerPortStarboardCM);
        EquipmentProfile = sounderProfile;
        // The handler reads EquipmentProfile each time it runs, so after the profile is replaced,
        // offset edits are written to the new profile. Any property change copies both offsets,
        // not only the one that changed.
        TransducerLocationOffsetViewModel.PropertyChanged += (s, e) => 
        {
            EquipmentProfile.TransducerForwardAftCM = TransducerLocationOffsetViewModel.ForwardAftValue;
            EquipmentProfile.TransducerPortStarboardCM = TransducerLocationOffsetViewModel.PortStarboardValue;
        };
    }
    /// <summary>
    /// The setter raises no change notification, so a binding only shows the value it finds when it
    /// first reads Title.
    /// </summary>
    public string Title
    {
        get => titleValue;
        set => titleValue = value;
    }
    public string Name
    {
        get => EquipmentProfile.Name;
        set 
        { 
            EquipmentProfile.Name = value; 
            OnPropertyChanged(nameof(Name));
        }
    }
    public Views.OffsetViewModel TransducerLocationOffsetViewModel
    {
        get => _transducerViewModel;
        set => _transducerViewModel = value;
    }
    public GPSSounderProfile EquipmentProfile
    {
        get => _sounderProfile;
        set
        {
            _sounderProfile = value;
            // Keeps the child offset view model in step with the replacement profile before the
            // notifications below are raised.
            TransducerLocationOffsetViewModel.SetValues(_sounderProfile.TransducerForwardAftCM, _sounderProfile.TransducerPortStarboardCM);
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(KeelOffset));
            OnPropertyChanged(nameof(WaterTemperature));
            OnPropertyChanged(nameof(WaterType));
            OnPropertyChanged(nameof(UseRegularTrackpointInterval));
            OnPropertyChanged(nameof(BottomHardnessOffset));
            OnPropertyChanged(nameof(BottomHardnessScale));
            OnPropertyChanged(nameof(LowranceElite7));
            OnPropertyChanged(nameof(UnicodeNamesForHB));
            OnPropertyChanged(nameof(TrackpointTimeSpacing));
        }
    }
    public string DepthSuffix => DepthUnitConverter.GetDepthSuffix();
    public double KeelOffset
    {
        get => DepthUnitConverter.FormatDepthValue(EquipmentProfile.KeelOffset);
        set
        {
            // The int cast drops any fractional part of the converted value, so a conversion
            // result of 30.9 is stored as 30, and reading it back can show a slightly different
            // number than was typed.
            EquipmentProfile.KeelOffset = (int)DepthUnitConverter.ToCentimetres(value);
            OnPropertyChanged(nameof(KeelOffset));  
        }
    }
    public string TemperatureUnits => DepthUnitConverter.TemperatureUnits();
    public double WaterTemperature
    {
        // Converted on every read; the setter applies the reverse conversion, so the profile never
        // holds the display-unit value.
        get => DepthUnitConverter.TemperatureForDisplay(EquipmentProfile.WaterTemperature);
        set
        {
            EquipmentProfile.WaterTemperature = DepthUnitConverter.TemperatureForStorage(value);
            OnPropertyChanged(nameof(WaterTemperature));
        }
    }
    public eWaterType WaterType
    {
        get => EquipmentProfile.WaterType;
        set 
        {
            EquipmentProfile.WaterType = value;
            OnPropertyChanged(nameof(WaterType));
        }
    }
    public int TrackpointTimeSpacing
    {
        get => EquipmentProfile.TrackpointTimeSpacing;
        set
        {
            EquipmentProfile.TrackpointTimeSpacing = value;
            OnPropertyChanged(nameof(TrackpointTimeSpacing));
        }
    }
    public bool UseRegularTrackpointInterval
    {
        get => EquipmentProfile.UseRegularTrackpointInterval;
        set
        {
            EquipmentProfile.UseRegularTrackpointInterval = value;
            OnPropertyChanged(nameof(UseRegularTrackpointInterval));
        }
    }
    public double BottomHardnessOffset
    {
        get => EquipmentProfile.BottomHardnessOffset;
        set
        {
            EquipmentProfile.BottomHardnessOffset = value;
            OnPropertyChanged(nameof(BottomHardnessOffset));
        }
    }
    public double BottomHardnessScale
    {
        get => EquipmentProfile.BottomHardnessScale;
        set
        {
            EquipmentProfile.BottomHardnessScale = value;
            OnPropertyChanged(nameof(BottomHardnessScale));
        }
    }
    public bool LowranceElite7
    {
        get => EquipmentProfile.LowranceElite7;
        set
        {
            EquipmentProfile.LowranceElite7 = value;
            OnPropertyChanged(nameof(LowranceElite7));
        }
    }
    public bool UnicodeNamesForHB
    {
        get => EquipmentProfile.UnicodeNamesForHB;
        set
        {
            EquipmentProfile.UnicodeNamesForHB = value;
            OnPropertyChanged(nameof(UnicodeNamesForHB));
        }
    }
    public ICommand EditEquipmentProfileCommand
    {
        get
        {
            // Each read of the property builds a new RelayCommand; the argument is ignored.
            return new RelayCommand((arg) =>
            {
                Edit();
            });
        }
    }
    private void Edit()
    {
        // Does nothing when the view model was built without a controller.
        _controller?.EditEquipmentProfile(this);
    }

    public ICommand DeleteEquipmentProfileCommand
    {
        get
        {
            return new RelayCommand((arg) =>
            {
                Delete();
            });
        }
    }
    private void Delete()
    {
        // Removal is left to the controller, and nothing happens when none was supplied.
        _controller?.RemoveEquipmentProfile(this);
    }
}
