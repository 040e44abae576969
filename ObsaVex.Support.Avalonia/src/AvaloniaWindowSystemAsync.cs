/*
 * Implements the IWindowSystemAsync dialogs on a window's storage provider, turning the picked
 * folder or file into a local path string.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using ObsaVex.Support.UI.Contracts;

namespace ObsaVex.Support.Avalonia {
	// The dialogs of a window's StorageProvider, answering local paths
	public class AvaloniaWindowSystemAsync : IWindowSystemAsync {
		private readonly Window _window;

		public AvaloniaWindowSystemAsync(Window window) {
			_window = window;
		}

		public async Task<string> ShowOpenFolderDialogAsync(string title, string initialDirectory) {
			var storage = _window.StorageProvider;
			var folders = await storage.OpenFolderPickerAsync(new FolderPickerOpenOptions {
				Title = title,
				SuggestedStartLocation = initialDirectory == null ? null : await storage.TryGetFolderFromPathAsync(initialDirectory)
			});
			// Only the first picked folder counts; an empty pick or an item with no local path
			// yields null.
			return folders.FirstOrDefault()?.TryGetLocalPath();
		}

		public async Task<string> ShowSaveFileDialogAsync(string title, string filter) {
			// The filter alternates name and extension, so "A|rpd|B|*" makes choices A with *.rpd
			// and B with *.*, with rpd as the default extension; it needs at least one '|', and an
			// odd trailing part is dropped by the integer division.
			var parts = filter.Split('|');
			var file = await _window.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions {
				Title = title,
				DefaultExtension = parts[1],
				FileTypeChoices = Enumerable.Range(0, parts.Length / 2)
					.Select(i => new FilePickerFileType(parts[2 * i]) { Patterns = new[] { "*." + parts[2 * i + 1] } })
					.ToList()
			});
			return file?.TryGetLocalPath();
		}
	}
}
