namespace RaldaRel.OpenSource.Core
{
	/// <summary>
	/// Google payment service specific configuration section.
	/// </summary>
	public class GooglePaymentServiceConfigurationSection :
		ServiceConfigurationSection

	{
		/// <summary>
		/// Section name.
		/// </summary>
		public const string SectionName =
			"googlePaymentServiceConfiguration";
	}
}
