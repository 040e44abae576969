namespace RPD.DAL {
	public interface IRepository {
		IReadOnlyList<Locomotive> Locomotives { get; }

		// Reads on the calling thread, throws when it cannot; onComplete goes through the UI notifier
		void Open(Action<OnCompleteEventArgs> onComplete, Action<OnProgressChangeEventArgs> onProgressChange);
	}
}
