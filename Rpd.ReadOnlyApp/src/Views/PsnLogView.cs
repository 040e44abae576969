/*
 * Avalonia user control whose layout is loaded from its XAML markup when constructed.
 */
namespace Rpd.ReadOnlyApp.Views
{
	public class PsnLogView : Avalonia.Controls.UserControl
	{
		public PsnLogView()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
		}
	}
}
