/*
 * Lets the user pick a directory of recorder data, loads its records into two lists split by log
 * type, lets the user tick records by channel, and writes the ticked records to a zipped file the
 * user chooses. Loading fills PsnLogsFixed, PsnLogsPowerOn and _lastRepo from the repository's
 * first callback. Saving reads the ticks from both lists and passes _lastRepo as the source of the
 * data. All outcomes, errors included, are reported through Status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ObsaVex.Support.Avalonia;
using ObsaVex.Support.UI.Contracts;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using RPD.DAL;

namespace Rpd.ReadOnlyApp.ViewModels {
	public class MainWindowViewModel : ViewModelBase {
		/// <summary>
		/// Repository from the most recent completed load. It stays null until the first load
		/// callback runs, and SaveSelectedRecords passes it as the source.
		/// </summary>
		private IRepository _lastRepo;

		[Reactive] public string Status { get; set; } // showing messages
		[Reactive] public string SourceDataPath { get; set; } // showing source path
		[Reactive] public double ProgressPercent { get; set; }

		[Reactive] public ICommand SelectDirectory { get; private set; }
		[Reactive] public ICommand SelectAllRecordsForSavingPowerOn { get; private set; } // Проставляет всем галки на чекбоксах записей
		[Reactive] public ICommand SelectCh0RecordsForSavingPowerOn { get; private set; } // Проставляет всем галки на чекбоксах записей
		[Reactive] public ICommand SelectCh1RecordsForSavingPowerOn { get; private set; } // Проставляет всем галки на чекбоксах записей
		[Reactive] public ICommand SelectCh2RecordsForSavingPowerOn { get; private set; } // Проставляет всем галки на чекбоксах записей
		[Reactive] public ICommand DeselectAllRecordsForSavingPowerOn { get; private set; } // Снимает все галки на чекбоксах записей


		[Reactive] public ICommand SelectAllRecordsForSavingFixed { get; private set; } // Проставляет всем галки на чекбоксах записей
		[Reactive] public ICommand SelectCh0RecordsForSavingFixed { get; private set; } // Проставляет всем галки на чекбоксах записей
		[Reactive] public ICommand SelectCh1RecordsForSavingFixed { get; private set; } // Проставляет всем галки на чекбоксах записей
		[Reactive] public ICommand SelectCh2RecordsForSavingFixed { get; private set; } // Проставляет всем галки на чекбоксах записей
		[Reactive] public ICommand DeselectAllRecordsForSavingFixed { get; private set; } // Снимает все галки на чекбоксах записей

		[Reactive] public ICommand SaveSelectedRecords { get; private set; } // Сохраняет выбранные записи

		[Reactive] public IReadOnlyList<PsnLogViewModel> PsnLogsFixed { get; private set; } // Список записей в файл
		[Reactive] public IReadOnlyList<PsnLogViewModel> PsnLogsPowerOn { get; private set; } // Список записей по включению

		public MainWindowViewModel(IWindowSystemAsync winSys) {
			Status = "Выберите директорию с записями (например F:\\)";
			SourceDataPath = "";
			PsnLogsFixed = new List<PsnLogViewModel>();
			PsnLogsPowerOn = new List<PsnLogViewModel>();

			var notifier = new AvaloniaUiNotifierAsync(Dispatcher.UIThread);
			var loader = new Loader(notifier);
			// First() throws InvalidOperationException in the constructor if the loader lists no
			// configurations. The same configuration is passed for all three parameters.
			var config = loader.AvailablePsnConfigruations.First();

			SelectDirectory = ReactiveCommand
				.CreateFromTask(async () => {
					// Select directory command
					var path = await winSys.ShowOpenFolderDialogAsync("Выберите директорию с данными РПД", null);
					// A cancelled dialog (null or empty path) changes nothing.
					if (string.IsNullOrEmpty(path))
						return;
					SourceDataPath = path;
					try {
						Status = "Загрузка информации о записях...";
						// Exceptions thrown while creating or opening the repository are caught
						// below and shown as text in Status.
						var repo = loader.GetNandFlashRepository(SourceDataPath, config, config, config);

						// Получим слой записей из выбранной секции
						repo.Open(
							ea => {
								Status = ea.Message;
								// Локомотив 1
								var psns = repo.Locomotives.First().Sections.First().Psns.Select(psnLog => new PsnLogViewModel(psnLog));
								// A record whose LogType is neither Fixed nor PowerOn goes into
								// neither list but is still counted in the status text. For
								// example, 3 Fixed, 2 PowerOn and 1 other record gives lists of 3
								// and 2 and a status of 6.
								PsnLogsFixed = psns.Where(pl => pl.PsnLog.LogType == PsnLogType.Fixed).ToList();
								PsnLogsPowerOn = psns.Where(pl => pl.PsnLog.LogType == PsnLogType.PowerOn).ToList();
								Status = "Получена информация о " + psns.Count() + " записях";
								// This is set only after both lists are replaced, so the source
								// used for saving matches the lists shown.
								_lastRepo = repo;
							},
							ea => {
							}
						);
					}
					catch (Exception ex) {
						Status = ex.ToString();
					}
				}
			);

			// The select commands only set ticks and never clear other records. Running channel 0
			// and then channel 1 leaves both channels ticked; only the deselect command clears
			// this list.
			SelectAllRecordsForSavingPowerOn = ReactiveCommand.Create(
				() => {
					foreach (var pLog in PsnLogsPowerOn)
						pLog.IsCheckedToSave = true;
					Status = "Выбраны все записи по включению";
				}
			);

			// For example, if PowerOn records have channels 0, 1 and 0, records 1 and 3 become
			// ticked and record 2 keeps whatever tick it already had.
			SelectCh0RecordsForSavingPowerOn = ReactiveCommand.Create(
				() => {
					foreach (var pLog in PsnLogsPowerOn)
						if (pLog.PsnLog.ChannelNumber == 0)
							pLog.IsCheckedToSave = true;
					Status = "Выбраны записи по включению с номером канала 0";
				}
			);

			SelectCh1RecordsForSavingPowerOn = ReactiveCommand.Create(
				() => {
					foreach (var pLog in PsnLogsPowerOn)
						if (pLog.PsnLog.ChannelNumber == 1)
							pLog.IsCheckedToSave = true;
					Status = "Выбраны записи по включению с номером канала 1";
				}
			);

			SelectCh2RecordsForSavingPowerOn = ReactiveCommand.Create(
				() => {
					foreach (var pLog in PsnLogsPowerOn)
						if (pLog.PsnLog.ChannelNumber == 2)
							pLog.IsCheckedToSave = true;
					Status = "Выбраны записи по включению с номером канала 2";
				}
			);

			DeselectAllRecordsForSavingPowerOn = ReactiveCommand.Create(
				() => {
					foreach (var pLog in PsnLogsPowerOn)
						pLog.IsCheckedToSave = false;
					Status = "Отменён выбор всех записей по включению";
				}
			);


			// The Fixed commands work like the power-on ones but touch only PsnLogsFixed, so ticks
			// in the power-on list are unchanged.
			SelectAllRecordsForSavingFixed = ReactiveCommand.Create(
				() => {
					foreach (var pLog in PsnLogsFixed)
						pLog.IsCheckedToSave = true;
					Status = "Выбраны все записи фиксированой длины";
				}
			);

			SelectCh0RecordsForSavingFixed = ReactiveCommand.Create(
				() => {
					foreach (var pLog in PsnLogsFixed)
						if (pLog.PsnLog.ChannelNumber == 0)
							pLog.IsCheckedToSave = true;
					Status = "Выбраны записи фиксированой длины с номером канала 0";
				}
			);

			SelectCh1RecordsForSavingFixed = ReactiveCommand.Create(
				() => {
					foreach (var pLog in PsnLogsFixed)
						if (pLog.PsnLog.ChannelNumber == 1)
							pLog.IsCheckedToSave = true;
					Status = "Выбраны записи фиксированой длины с номером канала 1";
				}
			);

			DeselectAllRecordsForSavingFixed = ReactiveCommand.Create(
				() => {
					foreach (var pLog in PsnLogsFixed)
						pLog.IsCheckedToSave = false;
					Status = "Отменён выбор всех записей фиксированой длины";
				}
			);

			SelectCh2RecordsForSavingFixed = ReactiveCommand.Create(
				() => {
					foreach (var pLog in PsnLogsFixed)
						if (pLog.PsnLog.ChannelNumber == 2)
							pLog.IsCheckedToSave = true;
					Status = "Выбраны записи фиксированой длины с номером канала 2";
				}
			);


			// Saving selected records
			SaveSelectedRecords = ReactiveCommand.CreateFromTask(
				async () => {
					try {
						// Ticks are counted in both lists so the command can stop before showing a
						// dialog when nothing is selected.
						var selectedPsnPowerOnLogsCount = PsnLogsPowerOn.Count(pLog => pLog.IsCheckedToSave);
						var selectedPsnFixedLogsCount = PsnLogsFixed.Count(pLog => pLog.IsCheckedToSave);
						if (selectedPsnPowerOnLogsCount == 0 && selectedPsnFixedLogsCount == 0) {
							Status = "Для сохранения данных отметьте записи флажками";
							return;
						}

						// The filter string alternates a description and a pattern, separated by
						// '|'.
						var path = await winSys.ShowSaveFileDialogAsync("Выберите файл для сохранения", "Файл RPD|rpd|Все файлы|*");

						if (!string.IsNullOrEmpty(path)) {
							ProgressPercent = 0;
							// The zipped repository at the chosen path is opened with empty
							// callbacks before records are written to it.
							var repo = loader.GetZippedRepository(path);

							repo.Open(
								openedEa => {
								},
								progressEa => {
								}
							);

							// Union drops duplicates, but the two lists are built from different
							// LogType values and do not overlap. The ticked view models are then
							// mapped back to their records.
							var logsToSave = PsnLogsPowerOn
								.Where(pl => pl.IsCheckedToSave) // take from checked
								.Union(PsnLogsFixed.Where(pl => pl.IsCheckedToSave))
								.Select(pl => pl.PsnLog)
								.ToList();

							// The save call is not awaited, so the command completes once saving
							// starts. Progress updates Status and ProgressPercent, and the final
							// message replaces Status.
							repo.SaveDataAsync(_lastRepo, logsToSave, null,
								completeArgs => { Status = completeArgs.Message; },
								progressArgs => {
									Status = "Сохранение " + progressArgs.ProgressPercent + "%...";
									ProgressPercent = progressArgs.ProgressPercent;
								}
							);
						}
						else {
							// A cancelled save dialog returns an empty path and only sets this
							// message.
							Status = "Отмена сохранения";
						}
					}
					catch (Exception ex) {
						// The full exception text, including the stack trace, is shown as the
						// status.
						Status = ex.ToString();
					}
				}
			);

		}
	}
}
