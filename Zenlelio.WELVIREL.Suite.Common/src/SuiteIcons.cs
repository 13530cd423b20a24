namespace Zenlelio.WELVIREL.Suite.Common
{
	/// <summary>
	/// This is an identifier for the icon harvester
	/// </summary>
	public enum SuiteIcons
	{
		/// <summary>
		/// Values are explicit, so reordering members keeps each icon's number. Give a new icon the
		/// next free number, 34.
		/// </summary>
		AllApps = 0,
		AppIcon = 1,
		Forum = 2,
		Training = 3,
		TechGuide = 4,
		SoftwareStore = 5,
		SolutionFallback = 6,
		InfoRound = 7,
		InfoRoundGray = 8,
		WarningRound = 9,
		WarningTriangle = 10,
		MoreVertical = 11,
		UacShield = 12,
		SplashScreenIcon = 13,
		DataAcquisition = 14,
		ReleaseNotes = 15,
		Pc = 16,
		Server = 17,
		ArrowRight = 18,
		ZenlelioIcon = 19,
		UsbVertically = 20,
		UsbVerticallyDisconnected = 21,
		PcDisconnected = 22,
		DongleTransfer = 23,
		Unknown = 24,
		EmptyNotifications = 25,
		Addon = 26,
		EmptyApps = 27,
		EmptyMaintenance = 28,
		EmptyConfigurations = 29,
		ExternalLinkDarkMode = 30,
		EmptyDrivers = 31,
		Default = 32,
		Mscz = 33,
		Globe = 34,
		ActivateVersionLockCycle = 35,
		ActivateTimeLockCycle = 36,
		ActivateLockCycle = 37,
		ActivatedTimeLockCycle = 38,
		ActivatedLockCycle = 39,
		Tick = 40,
		Properties = 41,
		SP2InstalledFillIcon = 42
	}
}
