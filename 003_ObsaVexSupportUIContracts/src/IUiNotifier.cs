using System;

namespace ObsaVex.Support.UI.Contracts {
	/// <summary>
	/// Hands a callback over to the UI thread.
	/// </summary>
	public interface IUiNotifier {
		void Notify(Action notifyAction);
	}
}
