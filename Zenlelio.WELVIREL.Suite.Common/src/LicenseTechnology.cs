namespace Zenlelio.WELVIREL.Suite.Common
{
	/// <summary>
	/// Wibu is the zero member, so an unset value reads as Wibu.
	/// </summary>
	public enum LicenseTechnology
	{
		/// <summary>
		/// Includes also Wibu based Licenses like Codemeter, Wibu and ZENLELIO-DONGLE-ETERNAL
		/// </summary>
		Wibu,
		Thales,
		Marx = Wibu,
		DongleLicense = 3,
		EnvelopeLicense
	}
}
