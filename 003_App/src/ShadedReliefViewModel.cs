/*
 * Builds a WPF 3D scene of gridded depth data: a coloured mesh, a transform that centres, flips
 * and depth-scales it, and three lights. The constructor sets brightness, light direction and z
 * scale before any lights or model exist. The light getters create lights on demand, so those
 * setters configure the same instances CreateLights later groups. The depth data is resampled
 * before the first model is built. Later, ZScale edits the shared scale transform in place,
 * Brightness recolours the ambient and fill lights, LightDirection turns the key light and
 * ColourMode rebuilds the model.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using LorroZo.Core.Utils;
using LorroZo.Models;
using LorroZo.ViewModels;
using LorroZo.ViewModels.ProjectLayers;

public sealed class ShadedReliefViewModel : ViewModelBase
{
	private ColorPalette palette;

	private readonly gridded_depth_data depthData;

	private double resolution;

	private double modelWidth;

	private double modelHeight;

	private ScaleTransform3D zScaleTransform;

	private Transform3D modelTransform;

	private DirectionalLight keyLight;

	private AmbientLight ambientLight;

	private DirectionalLight fillLight;

	private double lightDirection;

	private int brightness;

	private double zScale;

	private eShadedReliefColourMode colourMode;

	private GeometryModel3D model;

	private Model3DGroup lights;

	public ColorPalette Palette
	{
		get
		{
			return palette;
		}
		set
		{
			palette = value;
		}
	}

	private GeometryModel3D CreateModel()
	{
		// The resolution is stored so that later ZScale changes divide by the same value
		// CreateTransform used.
		resolution = depthData.Resolution;
		MeshGeometry3D meshGeometry3D = ShadedReliefMapLayerViewModel.CreateMesh(depthData, false, Palette);
		ModelWidth = meshGeometry3D.Bounds.SizeX;
		ModelHeight = meshGeometry3D.Bounds.SizeY;
		ModelTransform = CreateTransform(meshGeometry3D, depthData);
		// The front material is a gradient stretched from the minimum to the maximum populated
		// depth; back faces are drawn plain grey.
		return new GeometryModel3D(meshGeometry3D, new DiffuseMaterial(Palette.CreateGradientBrush(depthData.min_populated_z, depthData.max_populated_z)))
		{
			BackMaterial = new DiffuseMaterial(Brushes.Gray)
		};
	}

	/// <summary>
	/// Steps are applied in this order: mirror Y about the mesh centre, move that centre to the
	/// origin and the middle depth to z = 0, then scale z. For example, bounds X = 10 and SizeX =
	/// 20 give a centre x of 20.
	/// </summary>
	private Transform3D CreateTransform(MeshGeometry3D a, gridded_depth_data d)
	{
		double num = a.Bounds.X + a.Bounds.SizeX / 2.0;
		double num2 = a.Bounds.Y + a.Bounds.SizeY / 2.0;
		Transform3DGroup transform3DGroup = new Transform3DGroup
		{
			Children = 
			{
				new ScaleTransform3D(1.0, -1.0, 1.0, num, num2, 0.0)
			}
		};
		Views.DepthModelViewModel.ComputeDepthRange(d, out var minimumDepth, out var maxDepth);
		// For example, depths from 5 to 25 give a z shift of (25 + 5) / -2 = -15.
		transform3DGroup.Children.Add(new TranslateTransform3D(0.0 - num, 0.0 - num2, (maxDepth + minimumDepth) / -2.0));
		// The scale is the z scale divided by the grid resolution, for example 10 / 2 = 5. The
		// transform is the shared instance, so later ZScale changes take effect without a rebuild.
		ZScaleTransform.ScaleZ = ZScale / d.Resolution;
		transform3DGroup.Children.Add(ZScaleTransform);
		return transform3DGroup;
	}

	public double ModelWidth
	{
		get
		{
			return modelWidth;
		}
		set
		{
			modelWidth = value;
		}
	}

	public double ModelHeight
	{
		get
		{
			return modelHeight;
		}
		set
		{
			modelHeight = value;
		}
	}

	public ScaleTransform3D ZScaleTransform
	{
		get
		{
			// Created on first use, so the instance placed in the transform group is the same one
			// the ZScale setter later updates.
			if (zScaleTransform == null)
			{
				zScaleTransform = new ScaleTransform3D();
			}
			return zScaleTransform;
		}
		set
		{
			zScaleTransform = value;
			OnPropertyChanged(StringTable.Lookup(303863949));
		}
	}

	public Transform3D ModelTransform
	{
		get
		{
			return modelTransform;
		}
		set
		{
			modelTransform = value;
			OnPropertyChanged(StringTable.Lookup(303863959));
		}
	}

	private DirectionalLight GetKeyLight()
	{
		if (keyLight == null)
		{
			// Defaults to grey 180 aimed along (1, -1, -1) until LightDirection sets a direction.
			keyLight = new DirectionalLight(Color.FromRgb(180, 180, 180), new Vector3D(1.0, -1.0, -1.0));
		}
		return keyLight;
	}

	private AmbientLight GetAmbientLight()
	{
		return ambientLight ?? (ambientLight = new AmbientLight(Color.FromRgb(40, 40, 40)));
	}

	private DirectionalLight GetFillLight()
	{
		return fillLight ?? (fillLight = new DirectionalLight(Color.FromRgb(80, 80, 80), new Vector3D(0.0, 0.0, -1.0)));
	}

	private void UpdateLightColours(int a)
	{
		// Brightness/2 is integer division, so Brightness 100 gives ambient 90 and fill 180. The
		// byte casts keep only the low eight bits, so the fill sum stays in range only up to
		// Brightness 175.
		byte b = (byte)(40 + Brightness / 2);
		byte b2 = (byte)(80 + Brightness);
		GetAmbientLight().Color = Color.FromRgb(b, b, b);
		GetFillLight().Color = Color.FromRgb(b2, b2, b2);
	}

	public double LightDirection
	{
		get
		{
			return lightDirection;
		}
		set
		{
			lightDirection = value;
			// The value is in degrees about the vertical: 0 gives (0, 1, -1) and 90 gives (1, 0,
			// -1), always tilted down by the -1 z.
			GetKeyLight().Direction = new Vector3D(Math.Sin(MathUtils.to_radians(value)), Math.Cos(MathUtils.to_radians(value)), -1.0);
			OnPropertyChanged(StringTable.Lookup(303863992));
			OnPropertyChanged(StringTable.Lookup(303864141));
		}
	}

	public string LightDirectionString => string.Format(StringTable.Lookup(303864168), LightDirection);

	public string ZScaleString => string.Format(StringTable.Lookup(303864186), ZScale);

	public string BrightnessString => string.Format(StringTable.Lookup(303864183), Brightness);

	public int Brightness
	{
		get
		{
			return brightness;
		}
		set
		{
			brightness = value;
			UpdateLightColours(value);
			OnPropertyChanged(StringTable.Lookup(303955424));
			OnPropertyChanged(StringTable.Lookup(303864064));
		}
	}

	public double ZScale
	{
		get
		{
			return zScale;
		}
		set
		{
			zScale = value;
			// Before the first model is built there is no transform and resolution is still 0.
			// CreateTransform applies ZScale when it runs, so skipping here loses nothing.
			if (zScaleTransform != null)
			{
				zScaleTransform.ScaleZ = value / resolution;
			}
			OnPropertyChanged(StringTable.Lookup(303864107));
			OnPropertyChanged(StringTable.Lookup(303864100));
		}
	}

	private Model3DGroup CreateLights()
	{
		return new Model3DGroup
		{
			Children = 
			{
				GetKeyLight(),
				GetFillLight(),
				GetAmbientLight()
			}
		};
	}

	public eShadedReliefColourMode ColourMode
	{
		get
		{
			return colourMode;
		}
		set
		{
			colourMode = value;
			OnPropertyChanged(StringTable.Lookup(303864267));
			// Rebuilds the whole model, which also replaces ModelTransform and re-reads the
			// palette.
			Model = CreateModel();
		}
	}

	public GeometryModel3D Model
	{
		get
		{
			return model;
		}
		set
		{
			model = value;
			OnPropertyChanged(StringTable.Lookup(303864280));
		}
	}

	public Model3DGroup Lights
	{
		get
		{
			return lights;
		}
		set
		{
			lights = value;
			OnPropertyChanged(StringTable.Lookup(303864276));
		}
	}

	public ShadedReliefViewModel(ColorPalette colorPalette, gridded_depth_data data, double depthScale, double direction, double brightnessLevel, eShadedReliefColourMode mode)
	{
		colourMode = mode;
		Palette = colorPalette;
		// These setters run before CreateLights, and the light getters create the lights on
		// demand. The group built next therefore holds the instances already set up here.
		Brightness = (int)brightnessLevel;
		LightDirection = direction;
		ZScale = depthScale;
		Lights = CreateLights();
		// Resampling must come before CreateModel, which reads depthData. The resolution is chosen
		// by DepthGridder with 2000 as the cell limit.
		depthData = data.Resample(DepthGridder.GetResolutionForMaxCells(data, 2000));
		Model = CreateModel();
	}
}
