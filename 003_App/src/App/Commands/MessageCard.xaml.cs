/*
 * Shows a header and a body text in a card; both default to empty strings.
 */
namespace App.Commands
{
	using System.Windows;
	using System.Windows.Controls;

	public sealed partial class MessageCard : UserControl
	{
		public static readonly DependencyProperty HeaderProperty =
			DependencyProperty.Register(StringTable.Get(-543142473), typeof(string), typeof(MessageCard),
			  new PropertyMetadata(string.Empty));

		public static readonly DependencyProperty BodyProperty =
			DependencyProperty.Register(StringTable.Get(-543142486), typeof(string), typeof(MessageCard),
			  new PropertyMetadata(string.Empty));

		public MessageCard()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		public string Header
		{
			get => GetValue(HeaderProperty) as string;
			set => SetValue(HeaderProperty,value);
		}

		public string Body
		{
			get => GetValue(BodyProperty) as string;
			set => SetValue(BodyProperty, value);
		}

		/// <summary>
		/// The text is copied into the blocks only once, at load, so later changes to Header or
		/// Body do not appear on screen.
		/// </summary>
		void OnLoaded(object sender, RoutedEventArgs e)
		{
			HeaderBlock.Text = Header;
			BodyBlock.Text = Body;
		}
	}
}
