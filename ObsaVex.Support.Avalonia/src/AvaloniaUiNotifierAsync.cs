/*
 * Implements IUiNotifier by posting each callback to the given Avalonia dispatcher, which runs it
 * later without the caller waiting.
 */
using Avalonia.Threading;
using ObsaVex.Support.UI.Contracts;

namespace ObsaVex.Support.Avalonia {
	public class AvaloniaUiNotifierAsync : IUiNotifier {
		private readonly Dispatcher _dispatcher;

		public AvaloniaUiNotifierAsync(Dispatcher dispatcher) {
			_dispatcher = dispatcher;
		}

		public void Notify(Action notifyAction) {
			_dispatcher.Post(notifyAction);
		}
	}
}
