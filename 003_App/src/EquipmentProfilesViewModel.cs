using System.Linq;
using LorroZo.Models;

/// <summary>
/// The saved equipment profiles for the settings screen. Removing one takes it out of the saved
/// list itself, which is written when the settings are next saved.
/// </summary>
public sealed class EquipmentProfilesViewModel : ViewModelBase
{
    private readonly NotifyingCollection<EquipmentProfileViewModel> _equipmentProfiles = new NotifyingCollection<EquipmentProfileViewModel>();
    private EquipmentProfileViewModel _selectedEquipmentProfile;

    public EquipmentProfilesViewModel()
    {
        foreach (GPSSounderProfile profile in AppState.GetProfiles() ?? Enumerable.Empty<GPSSounderProfile>())
        {
            _equipmentProfiles.Add(new EquipmentProfileViewModel(profile, this));
        }
    }

    public NotifyingCollection<EquipmentProfileViewModel> EquipmentProfiles => _equipmentProfiles;

    /// <summary>The profile shown in the editor.</summary>
    public EquipmentProfileViewModel SelectedEquipmentProfile
    {
        get => _selectedEquipmentProfile;
        set
        {
            _selectedEquipmentProfile = value;
            OnPropertyChanged(nameof(SelectedEquipmentProfile));
        }
    }

    public void EditEquipmentProfile(EquipmentProfileViewModel profile)
    {
        SelectedEquipmentProfile = profile;
    }

    public void RemoveEquipmentProfile(EquipmentProfileViewModel profile)
    {
        AppState.GetProfiles()?.Remove(profile.EquipmentProfile);
        EquipmentProfiles.Remove(profile);
        if (SelectedEquipmentProfile == profile)
            SelectedEquipmentProfile = null;
    }
}
