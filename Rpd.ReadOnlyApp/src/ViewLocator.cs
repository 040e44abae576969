/*
 * Builds a view for any ViewModelBase by replacing every "ViewModel" in its full type name,
 * namespace included; without a matching type, Build fails.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Rpd.ReadOnlyApp.ViewModels;

namespace Rpd.ReadOnlyApp {
	// Shows ViewModels.XViewModel as Views.XView
	public class ViewLocator : IDataTemplate {
		public Control Build(object data) {
			return (Control)Activator.CreateInstance(Type.GetType(data.GetType().FullName.Replace("ViewModel", "View")));
		}

		public bool Match(object data) {
			return data is ViewModelBase;
		}
	}
}
