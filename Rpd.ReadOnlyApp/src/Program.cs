/*
 * Entry point: configures Avalonia with platform detection and ReactiveUI, then runs the classic
 * desktop lifetime.
 */
using Avalonia;
using Avalonia.ReactiveUI;

namespace Rpd.ReadOnlyApp {
	public class Program {
		[STAThread]
		public static void Main(string[] args) {
			BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
		}

		public static AppBuilder BuildAvaloniaApp() {
			return AppBuilder.Configure<App>()
				.UsePlatformDetect()
				.UseReactiveUI();
		}
	}
}
