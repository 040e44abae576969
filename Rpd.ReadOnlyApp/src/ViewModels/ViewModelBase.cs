using ReactiveUI;

// PropertyChanged.Fody weaves the view models alone
[assembly: PropertyChanged.FilterType("Rpd.ReadOnlyApp.ViewModels.")]

namespace Rpd.ReadOnlyApp.ViewModels {
	public class ViewModelBase : ReactiveObject {
		// Called by the property setters that PropertyChanged.Fody weaves
		protected void OnPropertyChanged(string propertyName) {
			this.RaisePropertyChanged(propertyName);
		}
	}
}
