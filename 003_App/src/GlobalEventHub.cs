using System;
using System.Windows;

/// <summary>
/// Passes SettingsStore's setting-changed event on to weak listeners, so a view model registered
/// here can still be garbage collected. The event is static, so the listeners are kept under the
/// static source.
/// </summary>
internal sealed class GlobalEventHub : WeakEventManager
{
    private static GlobalEventHub GetCurrentManager()
    {
        Type managerType = typeof(GlobalEventHub);
        GlobalEventHub manager = (GlobalEventHub)GetCurrentManager(managerType);
        if (manager == null)
        {
            manager = new GlobalEventHub();
            SetCurrentManager(managerType, manager);
        }

        return manager;
    }

    public static void Register2(IWeakEventListener listener)
    {
        GetCurrentManager().ProtectedAddListener(null, listener);
    }

    protected override void StartListening(object source)
    {
        SettingsStore.settingChanged += OnSettingChanged;
    }

    protected override void StopListening(object source)
    {
        SettingsStore.settingChanged -= OnSettingChanged;
    }

    private void OnSettingChanged(object sender, ColourChangeArgs e)
    {
        DeliverEvent(sender, e);
    }
}
