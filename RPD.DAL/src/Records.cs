namespace RPD.DAL {
	public enum PsnLogType {
		Fixed,
		PowerOn
	}

	public record PsnConfiguration(Guid Id, string Name);

	/// <summary>
	/// A record of one PSN channel; ReadData reads its pages from the repository it came from.
	/// </summary>
	public record PsnLog(Guid Id, PsnLogType LogType, int ChannelNumber, DateTime BeginTime, PsnConfiguration PsnConfiguration, Func<byte[]> ReadData);

	public record Section(string Name, IReadOnlyList<PsnLog> Psns);

	public record Locomotive(string Name, IReadOnlyList<Section> Sections);

	public record OnCompleteEventArgs(string Message);

	public record OnProgressChangeEventArgs(int ProgressPercent);
}
