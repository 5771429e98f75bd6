/*
 * View-model base for a colour swatch that holds a palette, a selected coloured item and a display
 * brush. Setting the selection notifies bindings and asks the palette to refresh its colours.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

public abstract class ColourSwatchBase : ViewModelBase2
{
	private readonly DepthPalette _cols;
	private IColouredItem _selected_col;
	private System.Windows.Media.Brush _interp;

	protected ColourSwatchBase(DepthPalette cols, IColouredItem col)
	{
		_cols = cols;
		_selected_col = col;

		if (col != null)
		{
			// A null item leaves the brush null until InterpolatedColor is set.
			_interp = new SolidColorBrush(col.Color);
		}
	}

	public IColouredItem SelectedColor
	{
		get
		{
			return _selected_col;
		}
		set
		{
			_selected_col = value;
			OnPropertyChanged("SelectedColor");

			if (_cols != null) _cols.RefreshColours();
		}
	}

	public Brush InterpolatedColor
	{
		get
		{
			return _interp;
		}
		set
		{
			_interp = value;
			OnPropertyChanged("InterpolatedColor");
		}
	}

	public abstract bool Populated
	{
		get;
	}

	public ICommand Remove
	{
		get
		{
			// A new command is built on each read. It can run only while a colour is selected.
			return new RelayCommand((param) => ClearSelectedColor(), (param) => OnRemoveOrSimilar(param));
		}
	}

	protected virtual void ClearSelectedColor()
	{
		SelectedColor = null;
	}

	private bool OnRemoveOrSimilar(object parameter)
	{
		return SelectedColor != null;
	}
}
