namespace ObsaVex.Support.UI.Contracts {
	// Each dialog answers null when the user cancels
	public interface IWindowSystemAsync {
		Task<string> ShowOpenFolderDialogAsync(string title, string initialDirectory);

		// filter: name|extension pairs, e.g. "Файл RPD|rpd|Все файлы|*"
		Task<string> ShowSaveFileDialogAsync(string title, string filter);
	}
}
