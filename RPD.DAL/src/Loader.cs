/*
 * Loads the PSN configurations once, from PsnConfigurations.xml in the assembly's directory, and
 * builds repositories that share the loader's UI notifier. A NAND flash repository gets one chosen
 * configuration per channel, while a zipped archive resolves its records' configurations against
 * the loaded list.
 */
using System.Xml.Linq;
using ObsaVex.Support.Reflection;
using ObsaVex.Support.UI.Contracts;

namespace RPD.DAL {
	public class Loader {
		private readonly IUiNotifier _notifier;

		public IReadOnlyList<PsnConfiguration> AvailablePsnConfigruations { get; }

		public Loader(IUiNotifier notifier) {
			_notifier = notifier;
			var fileName = Path.Combine(typeof(Loader).GetAssemblyDirectoryPath(), "PsnConfigurations.xml");
			AvailablePsnConfigruations = XElement.Load(fileName).Elements("PsnConfiguration")
				.Select(e => new PsnConfiguration((Guid)e.Attribute("Id"), (string)e.Attribute("Name")))
				.ToList();
		}

		public IRepository GetNandFlashRepository(string nandPath, PsnConfiguration psnConfiguration0, PsnConfiguration psnConfiguration1, PsnConfiguration psnConfiguration2) {
			return new NandFlashRepository(_notifier, nandPath, new[] { psnConfiguration0, psnConfiguration1, psnConfiguration2 });
		}

		public ZippedRepository GetZippedRepository(string zipFileName) {
			return new ZippedRepository(_notifier, zipFileName, AvailablePsnConfigruations);
		}
	}
}
