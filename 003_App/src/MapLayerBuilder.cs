/*
 * Builds the descriptor that tells an exporter how to style one project map layer: a feature type
 * plus a list of attribute columns, each computed per feature. BuildMapLayer switches on the layer
 * type and hands off to a legend method, which starts from BaseLayer and appends column groups
 * such as Colours, ColoursBase or Opacity. Each column pairs a value lambda with an optional
 * predicate, called with a feature (f) and a style (tt). The isobath and hardness legends first
 * scan the layer's items for their depth range, and their lambdas read that range later. Contour,
 * isobath and hardness columns cast each feature to a concrete type and throw "Bad cast" for any
 * other feature.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DotSpatial.Topology;
using LorroZo;
using LorroZo.Models.ProjectLayers;
using static LorroZo.Models.ProjectLayers.MapLayer;

/// <summary>
/// Every member is static and each legend call returns a new list, so nothing is shared between
/// calls and they can run in any order.
/// </summary>
public sealed class MapLayerBuilder
{
    /// <summary>
    /// Apply the appropriate styling to a shapefile based on the project layer type.
    /// </summary>
    /// <param name="projectLayer">The project layer defining the type of styling to apply.</param>
    public static FeatureSetDescriptor BuildMapLayer(VectorLayerBase projectLayer,
        int major, int minor, string? lightColour)
    {
        // Contour, shoreline and polyline layers are tagged as lines; isobath, area and hardness
        // layers as polygons; the two raster types get no descriptor.
        switch (projectLayer.Type)
        {
            case eProjectMapLayerType.MajorContour:
                var majorContours = new FeatureSetDescriptor();
                // The layer must be a ContourLayer, since the result of each `as` cast is used
                // directly; when labels are hidden a font size of 0 is passed, which the Font Size
                // column turns into null. Here 19 is the thickness and 769 the colour argument.
                majorContours.SetFeatures(ContourLegend(major, minor,
                    (projectLayer as ContourLayer).ShowLabels ? (projectLayer as ContourLayer).FontSize : 0, 19, 769,
                    (projectLayer as ContourLayer).Units));
                majorContours.SetFeatureType(FeatureType.Line);
                return majorContours;

            case eProjectMapLayerType.MinorContour:
                var minorContours = new FeatureSetDescriptor();
                // Same as the major case but with thickness 6 and colour argument 770, so major
                // and minor contours differ only in those two values.
                minorContours.SetFeatures(ContourLegend(major, minor,
                    (projectLayer as ContourLayer).ShowLabels ? (projectLayer as ContourLayer).FontSize : 0, 6, 770,
                    (projectLayer as ContourLayer).Units));
                minorContours.SetFeatureType(FeatureType.Line);
                return minorContours;

            case eProjectMapLayerType.Isobath:
                // A null light colour falls back to "lightskyblue"; the string ends up in the
                // LayerName column through BaseLayer.
                var colourString = lightColour ?? "lightskyblue";
                var isobaths = new FeatureSetDescriptor();
                // The layer is passed in as well as its units and opacity, because IsoBathLegend
                // reads the layer's items for the depth range and its colour scheme for the
                // opacity explanation.
                isobaths.SetFeatures(IsoBathLegend(projectLayer as IsobathMapLayer, major, minor,
                    (projectLayer as IsobathMapLayer).Units, colourString, projectLayer.Opacity));
                isobaths.SetFeatureType(FeatureType.Polygon);
                return isobaths;

            case eProjectMapLayerType.Shoreline:
                var shoreline = new FeatureSetDescriptor();
                // Shorelines and polylines get the fixed names "lightgray" and "grey" rather than
                // anything from the layer.
                shoreline.SetFeatures(ShorelineLegend(major, minor, "lightgray", "grey"));
                shoreline.SetFeatureType(FeatureType.Line);
                return shoreline;
            
            case eProjectMapLayerType.PolyLine:
                var polyline  = new FeatureSetDescriptor();
                polyline.SetFeatures(PolylineLegend(major, minor, "lightgray", "grey"));
                polyline.SetFeatureType(FeatureType.Line);
                return polyline;

            case eProjectMapLayerType.WaterBody:
            case eProjectMapLayerType.LandArea:
            case eProjectMapLayerType.Polygon:
                var polygons = new FeatureSetDescriptor();
                // Any colour scheme other than AT5 adds the Opacity Explanation column.
                polygons.SetFeatures(PolygonLegend(projectLayer.ColourScheme != eVectorColourScheme.AT5, major, minor, 
                    projectLayer.Opacity, "lightgray", "grey"));
                // Area layers are tagged as polygons, like the isobath and hardness polygons.
                polygons.SetFeatureType(FeatureType.Polygon);
                return polygons;
            
            case eProjectMapLayerType.ShadedRelief:
                // Both raster types return null, so callers must accept a null descriptor for
                // them.
                return null;
            
            case eProjectMapLayerType.FlatRaster:
                return null;
            
            case eProjectMapLayerType.HardnessE1:
            case eProjectMapLayerType.HardnessE2:
            case eProjectMapLayerType.HardnessPSV:
            case eProjectMapLayerType.HardnessComposite:
                var hardness = new FeatureSetDescriptor();
                // All four hardness types share one legend and must be IsobathMapLayer instances,
                // as its depth scan dereferences the cast.
                hardness.SetFeatures(HardnessLegend(projectLayer as IsobathMapLayer, major, minor, projectLayer.Opacity));
                hardness.SetFeatureType(FeatureType.Polygon);
                return hardness;

            default:
                // Any layer type not listed above, such as a newly added enum value, throws rather
                // than producing an unstyled layer.
                throw new ArgumentOutOfRangeException(nameof(projectLayer), projectLayer.Type, null);
        }
    }

    /// <summary>
    /// Six constant columns that every legend starts with; each lambda ignores the feature and
    /// style and returns the captured argument, and Label Field is always empty.
    /// </summary>
    static List<LayerDataImporter> BaseLayer(string layerName, int majorResolution, int minorResolution,
        int startLevel, int endLevel)
    {
        return
        [
            new LayerAttributeColumn<string>("LayerName", new ConditionalValue<string>((f, tt) => { return layerName; }, null, false, null)),
            new LayerAttributeColumn<int>("Start Level", new ConditionalValue<int>((f, tt) => { return startLevel; }, null, false, 0)),
            new LayerAttributeColumn<int>("End Level", new ConditionalValue<int>((f, tt) => { return endLevel; }, null, false, 0)),
            new LayerAttributeColumn<int>("Major Resolution", new ConditionalValue<int>((f, tt) => { return majorResolution; }, null, false, 0)),
            new LayerAttributeColumn<int>("Minor Resolution", new ConditionalValue<int>((f, tt) => { return minorResolution; }, null, false, 0)),
            new LayerAttributeColumn<string>("Label Field", new ConditionalValue<string>((f, tt) => { return string.Empty; }, null, false, null))
        ];
    }

    /// <summary>
    /// Colour columns for layers with a fill: fill from the style's fill, line from its outline,
    /// plus the line width.
    /// </summary>
    static List<LayerDataImporter> Colours()
    {
        return
        [
            new LayerAttributeColumn<int>("Fill Colour", new ConditionalValue<int>((f, tt) =>
            {
                // The value lambda dereferences the `as` cast directly, so it only yields a result
                // when the fill is a colour item, which is what the paired predicate checks; the
                // outline and width columns follow the same pairing.
                return (tt.GetFillStyle() as LowranceColourItem).LowranceColor.Id;
            }, (f, tt) =>
            {
                return tt.GetFillStyle() is LowranceColourItem;
            }, true, 11)),
            new LayerAttributeColumn<int>("Line Colour", new ConditionalValue<int>((f, tt) =>
            {
                return (tt.GetOutlineStyle() as LowranceColourItem).LowranceColor.Id;
            }, (f, tt) =>
            {
                return tt.GetOutlineStyle() is LowranceColourItem;
            }, false, 0)),
            new LayerAttributeColumn<int>("Line Width", new ConditionalValue<int>((f, tt) =>
            {
                return tt.GetLineWidth().Value;
            }, (f, tt) =>
            {
                // Line Width is reported only when the style has a width; the value lambda reads
                // .Value, which needs HasValue to be true.
                return tt.GetLineWidth().HasValue;
            }, false, 0)),
        ];
    }

    /// <summary>
    /// This is the variant for line layers, which have no fill of their own, so the outline colour
    /// is written into the fill column as well as the line column.
    /// </summary>
    static List<LayerDataImporter> ColoursBase()
    {
        return
        [
            new LayerAttributeColumn<int>("Fill Colour", new ConditionalValue<int>((f, tt) =>
            {
                return (tt.GetOutlineStyle() as LowranceColourItem).LowranceColor.Id;
            }, (f, tt) =>
            {
                return tt.GetOutlineStyle() is LowranceColourItem;
            }, true, 0)),
            new LayerAttributeColumn<int>("Line Colour", new ConditionalValue<int>((f, tt) =>
            {
                return (tt.GetOutlineStyle() as LowranceColourItem).LowranceColor.Id;
            }, (f, tt) =>
            {
                return tt.GetOutlineStyle() is LowranceColourItem;
            }, false, 0))
        ];
    }

    static List<LayerDataImporter> Opacity(bool showExplanation, float opacity)
    {
        // Opacity is scaled to 0..255 and truncated, so 0.5 gives (int)127.5 = 127 and 1.0 gives
        // 255.
        List<LayerDataImporter> list =
        [
            new LayerAttributeColumn<int>("Opacity", new ConditionalValue<int>((f, tt) => { return (int)(opacity * 255); }, null, false, 0))
        ];
        if (showExplanation)
        {
            list.Add(new LayerAttributeColumn<string>("Opacity Explanation", new ConditionalValue<string>((f, tt) =>
            {
                // Gives text such as "(Blue, 127)" for a fill named Blue at opacity 0.5; the
                // predicate limits it to styles that have a fill.
                return $"({tt.GetFillStyle().DisplayName}, {(byte)(opacity * 255)})";
            }, (f, tt) =>
            {
                return tt.GetFillStyle() != null;
            }, false, null)));
        }
        return list;
    }

    static List<LayerDataImporter> ContourLegend(int major, int minor,
        int fontSize, int thickness, int colour, eDepthUnitsSetting units)
    {
        // The layer name is fixed as "lightgray", and thickness doubles as the end level, so major
        // contours get levels 0 to 19 and minor ones 0 to 6.
        var left = BaseLayer("lightgray", major, minor, 0, thickness);
        left.AddRange(ColoursBase());
        // The Label column is the constant "1000" for every contour; the per-contour depth text
        // goes in Short Label below.
        left.Add(new LayerAttributeColumn<string>("Label", new ConditionalValue<string>((f, tt) => { return "1000"; }, null, false, null)));
        left.Add(new LayerAttributeColumn<int>("Line Thickness", new ConditionalValue<int>((f, tt) => { return thickness; }, null, false, 0)));
        left.Add(new LayerAttributeColumn<int>("Label Colour", new ConditionalValue<int>((f, tt) =>
        {
            return (tt.GetOutlineStyle() as LowranceColourItem).LowranceColor.Id;
        }, (f, tt) =>
        {
            return tt.GetOutlineStyle() is LowranceColourItem;
        }, true, 11)));
        // Invariant culture keeps the number free of culture-specific formatting; a size of 0
        // becomes null.
        left.Add(new LayerAttributeColumn<string>("Font Size", new ConditionalValue<string>((f, tt) =>
        {
            if (fontSize != 0)
            { 
                return fontSize.ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }, null, false, null)));
        left.Add(new LayerAttributeColumn<string>("Short Label", new ConditionalValue<string>((f, tt) =>
        {
            // Short Label formats the contour's Value in the layer's depth units; any feature that
            // is not a Contour throws.
            var contour = f as Contour;
            if (contour != null)
            {
                return $"{DepthUnitConverter.FormatDepthValue(contour.Value, units)}";
            }
            else
                throw new Exception("Bad cast");
        }, null, false, null)));
        // Max Label Bubbles holds the colour argument unchanged for every contour, 769 for major
        // and 770 for minor.
        left.Add(new LayerAttributeColumn<int>("Max Label Bubbles", new ConditionalValue<int>((f, tt) => { return colour; }, null, false, 0)));

        return left;
    }

    static List<LayerDataImporter> IsoBathLegend(IsobathMapLayer parent,
        int major,
        int minor,
        eDepthUnitsSetting units,
        string lightColour, float opacity)
    {
        double step = 0;
        double min = 0;
        double max = 0;

        // Six style codes picked by depth band in Max Label Bubbles; deeper bands past the sixth
        // reuse the last code.
        List<int> styleLevelLookup = new List<int>
        {
            770, 771, 772, 773, 774, 775
        };

        var depths = new List<double>();
        // Collects distinct depths and sorts them ascending; min and max are the ends, and step is
        // the gap between the two shallowest depths, so the banding assumes evenly spaced
        // isobaths. With no items all three stay 0.
        foreach (var contour in parent.GetItems())
        {
            if (!depths.Contains(contour.DepthMm))
            {
                depths.Add(contour.DepthMm);

            }
        }

        depths.Sort();

        if (depths.Count > 0)
        {
            min = depths[0];
            max = depths[depths.Count-1];
            if (depths.Count > 1)
            {
                step = depths[1] - depths[0];
            }
        }

        var list = BaseLayer(lightColour, major, minor, 0, 19);

        list.AddRange(Colours());

        // Isobath layers show the opacity explanation unless their colour scheme is AT5.
        list.AddRange(Opacity(parent.ColourScheme != eVectorColourScheme.AT5, opacity));

        list.AddRange(
        [
            new LayerAttributeColumn<string>("Label", new ConditionalValue<string>((f, tt) =>
            {
                var contour = f as Isobath;
                if (contour != null)
                {
                    // Label shows the band as "from - to" in the layer's units, built from DepthMm
                    // and DepthToMm.
                    return $"{DepthUnitConverter.FormatDepthValue(contour.DepthMm, units)} - {DepthUnitConverter.FormatDepthValue(contour.DepthToMm, units)}";
                }
                else
                    throw new Exception("Bad cast");
            }, null, false, null)),
            new LayerAttributeColumn<string>("Short Label", new ConditionalValue<string>((f, tt) =>
            {
                var contour = f as Isobath;
                if (contour != null)
                {
                    return $"{DepthUnitConverter.FormatDepthValue(contour.DepthMm, units)}";
                }
                else
                    throw new Exception("Bad cast");
            }, null, false, null)),
            new LayerAttributeColumn<string>("Depth Label", new ConditionalValue<string>((f, tt) =>
            {
                var contour = f as Isobath;
                if (contour != null)
                {
                    return $"{DepthUnitConverter.FormatDepthValue(contour.DepthToMm, units)}";
                }
                else
                    throw new Exception("Bad cast");
            }, null, false, null)),
            new LayerAttributeColumn<int>("Max Label Bubbles", new ConditionalValue<int>((f, tt) =>
            {
                // A single depth, or none, leaves step at 0, so every feature gets the first code,
                // 770, and no division by zero occurs.
                if (step == 0 || min == max)
                {
                    return styleLevelLookup[0];
                }

                // Band index is depth offset over step; the tiny epsilon stops a quotient like
                // 1.9999999 from truncating to 1. With depths 0, 2000 and 4000 mm, a feature at
                // 4000 gives i = 2 and code 772; one at 14000 gives 7, clamped to 5 and code 775.
                var i = (int)(((f as Isobath).DepthMm - min) / (step) + 0.000001);

                // Clamp
                i = Math.Max(0, Math.Min(styleLevelLookup.Count - 1, i));

                return styleLevelLookup[i];
            }, null, false, 0))
        ]);

        return list;
    }

    /// <summary>
    /// Like IsoBathLegend, but it takes no units, formats depths by dividing by 100, and spreads
    /// features over five codes, 785 to 789, across the whole depth range.
    /// </summary>
    static List<LayerDataImporter> HardnessLegend(IsobathMapLayer parent,
        int major,
        int minor,
        float opacity)
    {
        double min = 0;
        double max = 0;

        var depths = new List<double>();
        foreach (var contour in parent.GetItems())
        {
            if (!depths.Contains(contour.DepthMm))
            {
                depths.Add(contour.DepthMm);

            }
        }

        depths.Sort();

        if (depths.Count > 0)
        {
            min = depths[0];
            max = depths[depths.Count - 1];
        }

        // The layer name is the fixed "Hardness", and Label is the constant "grey" for every
        // feature.
        var list = BaseLayer("Hardness", major, minor, 0, 19);

        list.AddRange(Colours());
        list.AddRange(Opacity(parent.ColourScheme != eVectorColourScheme.AT5, opacity));

        list.Add(new LayerAttributeColumn<string>("Label", new ConditionalValue<string>((f, tt) => { return "grey"; }, null, false, null)));
        list.Add(new LayerAttributeColumn<string>("Short Label", new ConditionalValue<string>((f, tt) =>
        {
            var contour = f as Isobath;
            if (contour != null)
            {
                // DepthMm divided by 100 and formatted in the current culture, so 250 becomes
                // "2.5" (or "2,5" in some cultures); Depth Label does the same with DepthToMm.
                return $"{contour.DepthMm / 100d}";
            }
            else
                throw new Exception("Bad cast");
        }, null, false, null)));
        list.Add(new LayerAttributeColumn<string>("Depth Label", new ConditionalValue<string>((f, tt) =>
        {
            var contour = f as Isobath;
            if (contour != null)
            {
                return $"{contour.DepthToMm / 100d}";
            }
            else
                throw new Exception("Bad cast");
        }, null, false, null)));
        list.Add(new LayerAttributeColumn<int>("Max Label Bubbles", new ConditionalValue<int>((f, tt) =>
        {
            // With one distinct depth, or none, every feature gets 785, avoiding a division by
            // zero.
            if (min == max)
            {
                return 785;
            }
            var val = Math.Min(max, Math.Max(min, (double)(f as Isobath).DepthMm));
            // The depth is clamped to the range and scaled by 4.99 so the maximum gives 4, not 5.
            // With min 100 and max 500, a feature at 300 gives 200/400 * 4.99 = 2.495, which
            // truncates to 2, so code 787.
            return 785 + (int)(((val - min) / (max - min)) * 4.99);
        }, null, false, 0)));

        return list;
    }
    
    static List<LayerDataImporter> PolygonLegend(bool needsColor, int major, int minor,
        float opacity, string fillColour, string lineColour)
    {
        // Polygon layers name themselves after the fill colour and put the line colour in Label;
        // needsColor decides whether the opacity explanation is added.
        var list = BaseLayer(fillColour, major, minor, 0, 19);
        list.Add(new LayerAttributeColumn<string>("Label", new ConditionalValue<string>((f, tt) => { return lineColour; }, null, false, null)));
        list.AddRange(Colours());
        list.AddRange(Opacity(needsColor, opacity));
        
        return list;
    }

    static List<LayerDataImporter> PolylineLegend(int major, int minor, 
        string fillColour, string lineColour)
    {
        var list = BaseLayer(fillColour, major, minor, 0, 19);
        list.Add(new LayerAttributeColumn<string>("Label", new ConditionalValue<string>((f, tt) => { return lineColour; }, null, false, null)));
        // Polylines use ColoursBase, so fill and line both take the outline colour, and they get
        // no opacity columns.
        list.AddRange(ColoursBase());

        return list;
    }

    static List<LayerDataImporter> ShorelineLegend(int major, int minor, string fillColour,
        string lineColour)
    {
        var list = PolylineLegend(major, minor, fillColour, lineColour);
        // Shorelines are polylines plus a constant Max Label Bubbles value of 260.
        list.Add(new LayerAttributeColumn<int>("Max Label Bubbles", new ConditionalValue<int>((f, tt) => { return 260; }, null, false, 0)));
        return list;
    }
}
