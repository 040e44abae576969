/*
 * Drives the main window view model on a headless Avalonia platform with a fake dialog service. It
 * covers loading the sample device, the per-channel tick commands, and saving with or without
 * ticks and a chosen file. Each step flushes the dispatcher queue with RunJobs before asserting.
 */
using System.IO.Compression;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using ObsaVex.Support.UI.Contracts;
using Rpd.ReadOnlyApp;
using Rpd.ReadOnlyApp.ViewModels;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(Rpd.Tests.MainWindowViewModelTests))]

namespace Rpd.Tests {
	public class MainWindowViewModelTests {
		/// <summary>
		/// The assembly attribute above points the headless test framework at this builder, which
		/// runs the real App with ReactiveUI and no screen.
		/// </summary>
		public static AppBuilder BuildAvaloniaApp() {
			return AppBuilder.Configure<App>().UseReactiveUI().UseHeadless(new AvaloniaHeadlessPlatformOptions());
		}

		// Answers each dialog with the path it holds; null is a cancelled dialog
		private class WindowSystem : IWindowSystemAsync {
			/// <summary>
			/// Starts at the sample device so every test can load it; SaveFilePath stays null
			/// unless a test sets it.
			/// </summary>
			public string FolderPath = LoaderTests.DevicePath;
			public string SaveFilePath;

			public Task<string> ShowOpenFolderDialogAsync(string title, string initialDirectory) => Task.FromResult(FolderPath);

			public Task<string> ShowSaveFileDialogAsync(string title, string filter) => Task.FromResult(SaveFilePath);
		}

		private readonly WindowSystem _winSys = new WindowSystem();

		private MainWindowViewModel LoadDevice() {
			var vm = new MainWindowViewModel(_winSys);
			vm.SelectDirectory.Execute(null);
			Dispatcher.UIThread.RunJobs();
			return vm;
		}

		[AvaloniaFact]
		public void LoadingADeviceFillsBothListsAndACancelledDialogChangesNothing() {
			var vm = LoadDevice();
			var psnLogsFixed = vm.PsnLogsFixed;
			// The device's six records split by type: fixed ones on channels 0, 0, 1 and power-on
			// ones on 0, 1, 2.
			Assert.Equal(new[] { 0, 0, 1 }, psnLogsFixed.Select(p => p.PsnLog.ChannelNumber));
			Assert.Equal(new[] { 0, 1, 2 }, vm.PsnLogsPowerOn.Select(p => p.PsnLog.ChannelNumber));

			_winSys.FolderPath = null;
			vm.SelectDirectory.Execute(null);
			Dispatcher.UIThread.RunJobs();

			Assert.Equal(LoaderTests.DevicePath, vm.SourceDataPath);
			Assert.Equal("Получена информация о 6 записях", vm.Status);
			// Same instance: the cancelled dialog kept the previous path, status and list instead
			// of reloading.
			Assert.Same(psnLogsFixed, vm.PsnLogsFixed);
		}

		[AvaloniaTheory]
		[InlineData(true)]
		[InlineData(false)]
		public void ChannelCommandsAddTicksAndDeselectClears(bool powerOn) {
			var vm = LoadDevice();
			var logs = powerOn ? vm.PsnLogsPowerOn : vm.PsnLogsFixed;
			var commands = powerOn
				? new[] { vm.SelectCh0RecordsForSavingPowerOn, vm.SelectCh1RecordsForSavingPowerOn, vm.SelectCh2RecordsForSavingPowerOn, vm.DeselectAllRecordsForSavingPowerOn }
				: new[] { vm.SelectCh0RecordsForSavingFixed, vm.SelectCh1RecordsForSavingFixed, vm.SelectCh2RecordsForSavingFixed, vm.DeselectAllRecordsForSavingFixed };

			for (var channel = 0; channel < 3; channel++) {
				commands[channel].Execute(null);
				// Ticks accumulate across commands: after channel 1's command, records on channels
				// 0 and 1 are ticked.
				Assert.Equal(logs.Select(l => l.PsnLog.ChannelNumber <= channel), logs.Select(l => l.IsCheckedToSave));
			}
			commands[3].Execute(null);
			Assert.DoesNotContain(logs, l => l.IsCheckedToSave);
		}

		[AvaloniaFact]
		public void SaveNeedsTickedRecordsAndAFile() {
			var vm = LoadDevice();

			vm.SaveSelectedRecords.Execute(null);
			Assert.Equal("Для сохранения данных отметьте записи флажками", vm.Status);

			vm.SelectAllRecordsForSavingFixed.Execute(null);
			vm.SaveSelectedRecords.Execute(null);
			// With ticks but no save path the dialog returns null, reported as a cancelled save.
			Assert.Equal("Отмена сохранения", vm.Status);
		}

		[AvaloniaFact]
		public void SaveWritesTheTickedRecords() {
			var vm = LoadDevice();
			_winSys.SaveFilePath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "saved.rpd");
			vm.SelectCh0RecordsForSavingPowerOn.Execute(null);
			vm.SelectCh1RecordsForSavingFixed.Execute(null);

			vm.SaveSelectedRecords.Execute(null);
			// The save runs on a background task, so the test polls for up to about ten seconds,
			// flushing the dispatcher each time to apply posted progress and completion.
			for (var waited = 0; vm.Status != "Сохранено записей: 2" && waited < 1000; waited++) {
				Thread.Sleep(10);
				Dispatcher.UIThread.RunJobs();
			}

			Assert.Equal("Сохранено записей: 2", vm.Status);
			Assert.Equal(100, vm.ProgressPercent);
			// One power-on record on channel 0 and one fixed record on channel 1 are ticked, so
			// the archive holds their two entries plus Records.xml.
			var ticked = vm.PsnLogsPowerOn.Concat(vm.PsnLogsFixed).Where(l => l.IsCheckedToSave).Select(l => l.PsnLog.Id + ".bin");
			using (var zip = ZipFile.OpenRead(_winSys.SaveFilePath))
				Assert.Equal(ticked.Append("Records.xml").Order(), zip.Entries.Select(e => e.Name).Order());
		}
	}
}
