/*
 * Keeps PSN logs in a zip archive, where Records.xml holds each record's metadata and place and a
 * separate entry holds its raw bytes. Open groups the records into locomotives and sections by
 * their Locomotive and Section attributes. Each resulting PsnLog reopens the archive to read its
 * entry only when asked. SaveDataAsync appends logs taken from another repository and rewrites
 * Records.xml after the data entries. It reports progress and completion through the notifier.
 */
using System.IO.Compression;
using System.Xml.Linq;
using ObsaVex.Support.UI.Contracts;

namespace RPD.DAL {
	// A .rpd file: a zip with Records.xml and one <Id>.bin per record
	public class ZippedRepository : IRepository {
		private const string RecordsEntryName = "Records.xml";

		private readonly IUiNotifier _notifier;
		private readonly string _zipFileName;
		private readonly IReadOnlyList<PsnConfiguration> _psnConfigurations;

		public IReadOnlyList<Locomotive> Locomotives { get; private set; } = new List<Locomotive>();

		public ZippedRepository(IUiNotifier notifier, string zipFileName, IReadOnlyList<PsnConfiguration> psnConfigurations) {
			_notifier = notifier;
			_zipFileName = zipFileName;
			_psnConfigurations = psnConfigurations;
		}

		public void Open(Action<OnCompleteEventArgs> onComplete, Action<OnProgressChangeEventArgs> onProgressChange) {
			try {
				// An archive that does not exist yet is an empty repository
				if (new FileInfo(_zipFileName).Exists) {
					// Only Records.xml is read here; data entries wait until ReadData is called.
					var records = XElement.Load(new MemoryStream(ReadEntry(RecordsEntryName))).Elements("Record");
					// GroupBy keeps first-seen order, so locomotives, sections and records reopen
					// in the order they were saved.
					Locomotives = records.GroupBy(r => (string)r.Attribute("Locomotive"))
						.Select(l => new Locomotive(l.Key, l.GroupBy(r => (string)r.Attribute("Section"))
							.Select(s => new Section(s.Key, s.Select(ToPsnLog).ToList()))
							.ToList()))
						.ToList();
				}
			}
			catch (Exception ex) {
				throw new IOException("Не удалось открыть архив \"" + _zipFileName + "\": " + ex.Message, ex);
			}
			_notifier.Notify(() => onComplete(new OnCompleteEventArgs("Открыт архив \"" + _zipFileName + "\"")));
		}

		// Returns at once and writes on a background task; options are not used
		public Task SaveDataAsync(IRepository sourceRepo, IReadOnlyList<PsnLog> psnLogs, object options, Action<OnCompleteEventArgs> onComplete, Action<OnProgressChangeEventArgs> onProgressChange) {
			return Task.Run(() => {
				string message;
				try {
					using (var zip = ZipFile.Open(_zipFileName, ZipArchiveMode.Update)) {
						var records = new XElement("Records");
						// Earlier records are loaded and the old entry deleted, so the rewritten
						// Records.xml keeps previous saves and the archive holds a single entry of
						// that name.
						var recordsEntry = zip.GetEntry(RecordsEntryName);
						if (recordsEntry != null) {
							using (var stream = recordsEntry.Open())
								records = XElement.Load(stream);
							recordsEntry.Delete();
						}
						for (var i = 0; i < psnLogs.Count; i++) {
							var psnLog = psnLogs[i];
							// Names come from where the log sits in the source repository; a log
							// not found there throws, and the save ends with a failure message.
							var place = sourceRepo.Locomotives
								.SelectMany(l => l.Sections, (l, s) => new { Locomotive = l, Section = s })
								.First(p => p.Section.Psns.Contains(psnLog));
							using (var stream = zip.CreateEntry(psnLog.Id + ".bin").Open())
								stream.Write(psnLog.ReadData());
							records.Add(new XElement("Record",
								new XAttribute("Id", psnLog.Id),
								new XAttribute("LogType", psnLog.LogType),
								new XAttribute("ChannelNumber", psnLog.ChannelNumber),
								new XAttribute("BeginTime", psnLog.BeginTime),
								new XAttribute("Locomotive", place.Locomotive.Name),
								new XAttribute("Section", place.Section.Name),
								new XAttribute("PsnConfigurationId", psnLog.PsnConfiguration.Id)));
							// Integer percent after each record: saving 2 logs reports 50 then
							// 100. The local copy gives each posted callback its own value. With
							// no logs the loop is skipped and no division happens.
							var progressPercent = (i + 1) * 100 / psnLogs.Count;
							_notifier.Notify(() => onProgressChange(new OnProgressChangeEventArgs(progressPercent)));
						}
						using (var stream = zip.CreateEntry(RecordsEntryName).Open())
							records.Save(stream);
					}
					message = "Сохранено записей: " + psnLogs.Count;
				}
				catch (Exception ex) {
					// Failures don't propagate: the task still completes, and the caller learns of
					// them only through the message.
					message = "Не удалось сохранить записи в \"" + _zipFileName + "\": " + ex.Message;
				}
				_notifier.Notify(() => onComplete(new OnCompleteEventArgs(message)));
			});
		}

		private PsnLog ToPsnLog(XElement record) {
			var id = (Guid)record.Attribute("Id");
			var psnConfigurationId = (Guid)record.Attribute("PsnConfigurationId");
			return new PsnLog(id, Enum.Parse<PsnLogType>((string)record.Attribute("LogType")), (int)record.Attribute("ChannelNumber"),
				(DateTime)record.Attribute("BeginTime"),
				_psnConfigurations.FirstOrDefault(c => c.Id == psnConfigurationId) ?? new PsnConfiguration(psnConfigurationId, null),
				() => ReadEntry(id + ".bin"));
		}

		/// <summary>
		/// Opens the archive afresh on each read, so a PsnLog can read long after Open returned; an
		/// absent entry throws.
		/// </summary>
		private byte[] ReadEntry(string entryName) {
			using (var zip = ZipFile.OpenRead(_zipFileName))
			using (var stream = zip.GetEntry(entryName).Open())
			using (var memory = new MemoryStream()) {
				stream.CopyTo(memory);
				return memory.ToArray();
			}
		}
	}
}
