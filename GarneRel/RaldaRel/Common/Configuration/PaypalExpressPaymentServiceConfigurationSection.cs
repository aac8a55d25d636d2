using System.Web.Configuration;
using System.Configuration;

namespace GarneRel.RaldaRel.Common.Configuration
{
	/// <summary>
	/// Configuration web.config section for PaypalExpressPaymentService.
	/// </summary>
	public class PaypalExpressPaymentServiceConfigurationSection : ServiceConfigurationSection
	{
		/// <summary>
		/// Name of the configuration section.
		/// </summary>
		public const string SectionName = "paypalExpressPaymentServiceConfiguration";
	}
}
