/*
 * Reports whether the adapter from AdapterFactory supports at least the given Direct3D feature
 * level; a null adapter gives false, and the DisposableBag is disposed on every return.
 */
using SharpDX.Direct3D;
using SharpDX.DXGI;

public sealed class FeatureLevelChecker {
    public FeatureLevelChecker() {
    }

    public static bool IsFeatureLevelSupported(FeatureLevel level) {
        using (DisposableBag disposables = new DisposableBag()) {
            Adapter adapter = AdapterFactory.CreateAdapter(disposables);
            if (adapter != null && SharpDX.Direct3D11.Device.GetSupportedFeatureLevel(adapter) >= level) {
                return true;
            }
        }
        return false;
    }
}
