/*
 * Reads a device directory's RECORDS.BIN table into one locomotive with one section, whose PSN
 * logs read their pages lazily from the matching PSN<channel>.BIN file. Open parses the table on
 * the calling thread and replaces Locomotives. Only after that succeeds does it post the
 * completion message through the notifier. Any read failure surfaces as an IOException naming the
 * directory.
 */
using System.Buffers.Binary;
using ObsaVex.Support.UI.Contracts;

namespace RPD.DAL {
	// An RPD block's NAND flash (a directory), read only; README tells its layout
	public class NandFlashRepository : IRepository {
		private const int PageSize = 2048;
		private const int RecordSize = 16;

		private readonly IUiNotifier _notifier;
		private readonly string _nandPath;
		private readonly PsnConfiguration[] _psnConfigurations; // by channel number

		public IReadOnlyList<Locomotive> Locomotives { get; private set; } = new List<Locomotive>();

		public NandFlashRepository(IUiNotifier notifier, string nandPath, PsnConfiguration[] psnConfigurations) {
			_notifier = notifier;
			_nandPath = nandPath;
			_psnConfigurations = psnConfigurations;
		}

		public void Open(Action<OnCompleteEventArgs> onComplete, Action<OnProgressChangeEventArgs> onProgressChange) {
			try {
				var data = File.ReadAllBytes(Path.Combine(_nandPath, "RECORDS.BIN"));
				var psns = new List<PsnLog>();
				// Records are 16 bytes from offset 3, after a 2-byte big-endian locomotive number
				// and a section byte; the scan stops at a type byte of 0xFF or when a whole record
				// no longer fits.
				for (var pos = 3; pos + RecordSize <= data.Length && data[pos] != 0xFF; pos += RecordSize) {
					var channel = data[pos + 1];
					var firstPage = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(pos + 2));
					var pageCount = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(pos + 6));
					// Bytes hold day, month, two-digit year, hour, minute, second: 15, 3, 21, 8,
					// 30, 0 gives 2021-03-15 08:30:00; out-of-range values throw and fail the
					// whole Open.
					var beginTime = new DateTime(2000 + data[pos + 12], data[pos + 11], data[pos + 10], data[pos + 13], data[pos + 14], data[pos + 15]);
					var psnFileName = Path.Combine(_nandPath, "PSN" + channel + ".BIN");
					// The channel byte indexes the configuration array, so a channel outside it
					// throws; each log gets a fresh Guid, so every Open yields new ids.
					psns.Add(new PsnLog(Guid.NewGuid(), (PsnLogType)data[pos], channel, beginTime, _psnConfigurations[channel],
						() => ReadPages(psnFileName, firstPage, pageCount)));
				}
				var section = new Section(data[2].ToString(), psns);
				Locomotives = new[] { new Locomotive(BinaryPrimitives.ReadUInt16BigEndian(data).ToString(), new[] { section }) };
			}
			catch (Exception ex) {
				throw new IOException("Не удалось прочитать записи блока РПД из \"" + _nandPath + "\": " + ex.Message, ex);
			}
			_notifier.Notify(() => onComplete(new OnCompleteEventArgs("Прочитаны записи блока РПД из \"" + _nandPath + "\"")));
		}

		private static byte[] ReadPages(string fileName, int firstPage, int pageCount) {
			using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
				var data = new byte[pageCount * PageSize];
				// The offset is computed as long so a large first page can't overflow; page 3
				// starts at byte 6144.
				stream.Position = (long)firstPage * PageSize;
				stream.ReadExactly(data);
				return data;
			}
		}
	}
}
