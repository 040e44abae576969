using System;
using System.Collections.Generic;

namespace RPD.DAL {
	public interface IRepository {
		IReadOnlyList<Locomotive> Locomotives { get; }

		/// <summary>
		/// Reads the repository on the calling thread and throws when it cannot be read;
		/// on success onComplete is called through the UI notifier.
		/// </summary>
		void Open(Action<OnCompleteEventArgs> onComplete, Action<OnProgressChangeEventArgs> onProgressChange);
	}
}
