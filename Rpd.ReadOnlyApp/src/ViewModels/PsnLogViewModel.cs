/*
 * Wraps one PsnLog for display, with a tick for saving and labels of its day-first begin time and
 * channel number.
 */
using ReactiveUI.Fody.Helpers;
using RPD.DAL;

namespace Rpd.ReadOnlyApp.ViewModels {
	public class PsnLogViewModel : ViewModelBase {
		public PsnLog PsnLog { get; }

		[Reactive] public bool IsCheckedToSave { get; set; }

		public string Label => PsnLog.BeginTime.ToString("dd.MM.yyyy HH:mm:ss");

		public string LabelChannel => ", канал №" + PsnLog.ChannelNumber;

		public PsnLogViewModel(PsnLog psnLog) {
			PsnLog = psnLog;
		}
	}
}
