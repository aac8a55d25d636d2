using System;

namespace RaldaRel.OpenSource.Core
{
	/// <summary>
	/// Represents the attribute selections for an item in cart.
	/// </summary>
	public class ProductAttributeSelection
	{
		/// <summary>
		/// Holds an attribute and the single value chosen for it. Both are fixed at construction,
		/// and the constructor accepts them without checks.
		/// </summary>
		private RENBELIXAttribute attribute;
		private ProductAttributeValue value;

		/// <summary>
		/// Product attribute of the selection.
		/// </summary>
		public RENBELIXAttribute Attribute { get { return attribute; } }

		/// <summary>
		/// Product attribute value from the selection.
		/// </summary>
		public ProductAttributeValue Value { get { return value; } }

		/// <summary>
		/// Initialize a new instance of ProductAttributeSelection class.
		/// </summary>
		/// <param name="attribute">Product attribute of the selection.</param>
		/// <param name="value">Product attribute value from the selection.</param>
		public ProductAttributeSelection(RENBELIXAttribute attribute, ProductAttributeValue value)
		{
			this.attribute = attribute;
			this.value = value;
		}
	}
}
