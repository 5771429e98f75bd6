/*
 * Chooses the icon template for a layer list entry by testing the item's view model type against a
 * fixed sequence, then loading the matching template from application resources by key.
 */
using System.Windows;
using System.Windows.Controls;
using LorroZo.ViewModels.ProjectLayers;

internal sealed class LayerTemplateSelector : DataTemplateSelector
{
    public LayerTemplateSelector()
    {
    }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        var element = container as FrameworkElement;
        // Items that are not layer view models, and containers that are not framework elements,
        // get null and no icon template.
        if (element != null && item is MapLayerViewModelBase)
        {
            // Checks run in order and the first match wins, so a type that passes more than one
            // test gets the earlier template; a missing key, or a resource that is not a
            // DataTemplate, yields null.
            if (item is IsobathVectorMapLayerViewModel)
            {
                return Application.Current.Resources[@"SIconContour"] as DataTemplate;
            }
            else if (item is MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.Contour>)
            {
                return Application.Current.Resources[@"SIconContourLayer"] as DataTemplate;
            }
            else if (item is MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolygonMapLayerComponent>)
            {
                return Application.Current.Resources[@"SIconPolygonLayer"] as DataTemplate;
            }
            else if (item is MapLayerComponentsViewModel<LorroZo.Models.ProjectLayers.PolyLineMapLayerComponent>)
            {
                return Application.Current.Resources[@"SIconLineLayer"] as DataTemplate;
            }
            else if (item is ShadedReliefMapLayerViewModel)
            {
                return Application.Current.Resources[@"SIconRelief"] as DataTemplate;
            }
            else if (item is ContourLayerViewModel)
            {
                return Application.Current.Resources[@"SIconScan"] as DataTemplate;
            }
            else if (item is ImageMapLayerViewModel)
            {
                return Application.Current.Resources[@"SIconImageLayer"] as DataTemplate;
            }
        }
        return null;
    }
}
