public interface IVisualProviderHost
{
    LorroZo.UserControls.GeoPlotterVisualProvider VisualProvider { get; set; }
}
