using System;

namespace GarneRel.RaldaRel.Common.Configuration
{
	/// <summary>
	/// A named provider setting. Value is the only member that can change after construction.
	/// </summary>
	[Serializable()]
	public class ProviderAttribute
	{
		#region private fields
		private string name;
		private string displayName;
		private ConfigurationValueType type;
		private string controlType;
		private string value;

		#endregion

		#region public properties
		
		/// <summary>
		/// gets the DisplayName
		/// </summary>
		public string DisplayName
		{
			get{ return displayName; }
		}

		/// <summary>
		/// gets the Name
		/// </summary>
		public string Name
		{
			get{ return name; }
		}

		/// <summary>
		/// gets the ConfigurationValueType
		/// </summary>
		public ConfigurationValueType Type
		{
			get{ return type; }
		}

		/// <summary>
		/// gets the ControlType
		/// </summary>
		public string ControlType
		{
			get{ return controlType; }
		}

		/// <summary>
		/// gets or sets the Value
		/// </summary>
		public string Value
		{
			get{ return value; }
			set{ this.value = value; }
		}
		#endregion

		#region constructors
		/// <summary>
		/// This constructor leaves ControlType null. Value starts null in both constructors until
		/// it is set through the property.
		/// </summary>
		public ProviderAttribute(string name, string displayName, 
			ConfigurationValueType type)
		{
			this.name = name;
			this.displayName = displayName;
			this.type = type;
		}

		/// <summary>
		/// This constructor leaves DisplayName null, so code that shows a display name must handle
		/// null.
		/// </summary>
		public ProviderAttribute(string name, 
			ConfigurationValueType type, string controlType)
		{
			this.name = name;
			this.type = type;
			this.controlType = controlType;
		}
		#endregion
        
	}
}
