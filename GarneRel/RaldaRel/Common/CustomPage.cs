using System;

namespace GarneRel.RaldaRel.Common
{
	/// <summary>
	/// RaldaRel custom page template.
	/// </summary>
	public abstract class CustomPage : RENBELIXPage
	{
		/// <summary>
		/// Overrides OnInit method with a RaldaRel permission check.
		/// </summary>
		/// <param name="e">EventArgs</param>
        protected override void OnInit(EventArgs e)
		{
			// The base page initialises first, so every derived page gets the permission check
			// without calling it.
			base.OnInit (e);
            WebUtils.ValidateCustomPagePermission();
		}
	}
}
