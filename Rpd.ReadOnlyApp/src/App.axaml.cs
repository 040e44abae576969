/*
 * Starts the application: after XAML loading, a desktop lifetime gets a main window whose view
 * model receives a dialog service built on that same window.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using ObsaVex.Support.Avalonia;
using Rpd.ReadOnlyApp.ViewModels;
using Rpd.ReadOnlyApp.Views;

namespace Rpd.ReadOnlyApp {
	public class App : Application {
		public override void Initialize() {
			AvaloniaXamlLoader.Load(this);
		}

		public override void OnFrameworkInitializationCompleted() {
			if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
				var window = new MainWindow();
				window.DataContext = new MainWindowViewModel(new AvaloniaWindowSystemAsync(window));
				desktop.MainWindow = window;
			}
			base.OnFrameworkInitializationCompleted();
		}
	}
}
