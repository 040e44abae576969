namespace ObsaVex.Support.UI.Contracts {
	// Hands a callback over to the UI thread
	public interface IUiNotifier {
		void Notify(Action notifyAction);
	}
}
