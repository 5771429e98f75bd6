using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// Keeps the sonar renderers made for each track view, without keeping the track view alive.
/// </summary>
internal sealed class SonarRendererManager
{
    private static readonly SonarRendererManager instance = new SonarRendererManager();

    private readonly ConditionalWeakTable<object, List<IRenderable>> renderers = new ConditionalWeakTable<object, List<IRenderable>>();

    internal static SonarRendererManager GetInstance()
    {
        return instance;
    }

    internal void AddSonarRenderer(object trackViewModel, IRenderable renderer)
    {
        renderers.GetOrCreateValue(trackViewModel).Add(renderer);
    }
}
