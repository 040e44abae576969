/*
 * Tests the data layer against a sample device directory in the test's base directory. The
 * loader's NAND flash repository must list the device's records. Both repository kinds must turn
 * unreadable input into an IOException naming the path. Records saved to a new archive must reopen
 * with the same metadata, place and bytes.
 */
using ObsaVex.Support.UI.Contracts;
using RPD.DAL;
using Xunit;

namespace Rpd.Tests {
	public class LoaderTests {
		private class InlineNotifier : IUiNotifier {
			/// <summary>
			/// Runs each callback at once, so completion and progress are visible as soon as the
			/// calls return, with no dispatcher.
			/// </summary>
			public void Notify(Action notifyAction) => notifyAction();
		}

		public static readonly string DevicePath = Path.Combine(AppContext.BaseDirectory, "rpd-device");

		private readonly Loader _loader = new Loader(new InlineNotifier());

		private IRepository OpenDevice() {
			// The same first configuration goes to all three channels, which the listing test
			// checks by reference.
			var config = _loader.AvailablePsnConfigruations.First();
			var repo = _loader.GetNandFlashRepository(DevicePath, config, config, config);
			repo.Open(ea => { }, ea => { });
			return repo;
		}

		// A page of the sample device holds channel * 16 + page in each of its 2048 bytes
		private static byte[] Pages(int channel, int firstPage, int pageCount) {
			// The byte cast wraps above 255; e.g. channel 2, page 0 alone gives 2048 bytes of 32.
			return Enumerable.Range(firstPage, pageCount).SelectMany(p => Enumerable.Repeat((byte)(channel * 16 + p), 2048)).ToArray();
		}

		[Fact]
		public void DeviceListsItsRecords() {
			var repo = OpenDevice();
			var section = repo.Locomotives.Single().Sections.Single();
			Assert.Equal("1234", repo.Locomotives.Single().Name);
			Assert.Equal("2", section.Name);
			Assert.Equal(new[] {
				(PsnLogType.Fixed, 0, new DateTime(2021, 3, 15, 8, 30, 0)),
				(PsnLogType.Fixed, 0, new DateTime(2021, 3, 15, 9, 45, 10)),
				(PsnLogType.PowerOn, 0, new DateTime(2021, 3, 16, 7, 0, 5)),
				(PsnLogType.Fixed, 1, new DateTime(2021, 3, 15, 10, 15, 20)),
				(PsnLogType.PowerOn, 1, new DateTime(2021, 3, 16, 7, 0, 30)),
				(PsnLogType.PowerOn, 2, new DateTime(2021, 3, 16, 7, 1, 0)),
			}, section.Psns.Select(p => (p.LogType, p.ChannelNumber, p.BeginTime)));
			Assert.All(section.Psns, p => Assert.Same(_loader.AvailablePsnConfigruations.First(), p.PsnConfiguration));
		}

		[Fact]
		public void OpenThrowsNamingThePathItCannotRead() {
			// An empty directory lacks RECORDS.BIN and a text file isn't a zip, so each Open fails
			// at its first read.
			var emptyDirectory = Directory.CreateTempSubdirectory().FullName;
			var notZip = Path.GetTempFileName();
			File.WriteAllText(notZip, "не архив");
			var config = _loader.AvailablePsnConfigruations.First();

			Assert.Contains(emptyDirectory, Assert.Throws<IOException>(() => _loader.GetNandFlashRepository(emptyDirectory, config, config, config).Open(ea => { }, ea => { })).Message);
			Assert.Contains(notZip, Assert.Throws<IOException>(() => _loader.GetZippedRepository(notZip).Open(ea => { }, ea => { })).Message);
		}

		[Fact]
		public async Task SavedRecordsOpenAgainWithTheirDataAndPlace() {
			var device = OpenDevice();
			var psns = device.Locomotives[0].Sections[0].Psns;
			// Indices 0 and 5 pick a fixed channel-0 record and the only channel-2 record, from
			// different page files.
			var toSave = new List<PsnLog> { psns[0], psns[5] };
			var fileName = Path.Combine(Directory.CreateTempSubdirectory().FullName, "saved.rpd");
			var archive = _loader.GetZippedRepository(fileName);
			// Opening a file that doesn't exist yet leaves the archive empty and doesn't throw.
			archive.Open(ea => { }, ea => { });
			string message = null;
			var progress = new List<int>();

			await archive.SaveDataAsync(device, toSave, null, ea => message = ea.Message, ea => progress.Add(ea.ProgressPercent));

			Assert.Equal("Сохранено записей: 2", message);
			Assert.Equal(new[] { 50, 100 }, progress);
			var reopened = _loader.GetZippedRepository(fileName);
			reopened.Open(ea => { }, ea => { });
			Assert.Equal("1234", reopened.Locomotives.Single().Name);
			var section = reopened.Locomotives.Single().Sections.Single();
			Assert.Equal("2", section.Name);
			Assert.Equal(toSave.Select(p => (p.Id, p.LogType, p.ChannelNumber, p.BeginTime, p.PsnConfiguration.Id)),
				section.Psns.Select(p => (p.Id, p.LogType, p.ChannelNumber, p.BeginTime, p.PsnConfiguration.Id)));
			// Data comes back as whole pages: the first record spans pages 0 and 1 of channel 0,
			// the second page 0 of channel 2.
			Assert.Equal(Pages(0, 0, 2), section.Psns[0].ReadData());
			Assert.Equal(Pages(2, 0, 1), section.Psns[1].ReadData());
		}
	}
}
