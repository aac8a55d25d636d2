/*
 * Orders objects of type T by one property, in ascending or descending order, as an IComparer<T>
 * for sorting. Compare reads the property's value from each object by reflection. CompareAscending
 * then uses IComparable, equality or string comparison in that order, and CompareDescending
 * negates its result.
 */
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;

namespace GarneRel.RaldaRel.Common.Object
{
    /// <summary>
    /// PropertyComparer
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PropertyComparer<T> : IComparer<T>
    {
        private PropertyDescriptor property;
        private ListSortDirection direction;

		/// <summary>
		/// PropertyComparer
		/// </summary>
        public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
        {
            this.property = property;
            this.direction = direction;
        }

        #region IComparer<T> Members
		/// <summary>
		/// Compare
		/// </summary>
        public int Compare(T xWord, T yWord)
        {
            // Only the descriptor's Name is used; the property is looked up again on each object's
            // runtime type.
            object xValue = GetPropertyValue(xWord, property.Name);
            object yValue = GetPropertyValue(yWord, property.Name);
            if (direction == ListSortDirection.Ascending)
            {
                return CompareAscending(xValue, yValue);
            }
            else
            {
                return CompareDescending(xValue, yValue);
            }
        }

        /// <summary>
        /// Equals
        /// </summary>
        public bool Equals(T xWord, T yWord)
        {
            return xWord.Equals(yWord);
        }

        /// <summary>
        /// Hash Code
        /// </summary>
        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }

        #endregion

        private int CompareAscending(object xValue, object yValue)
        {
            int result;
            // Example: ints 3 and 5 give a negative value through CompareTo; unequal values that
            // aren't IComparable are ordered by their ToString text.
            if (xValue is System.IComparable)
            {
                result = ((System.IComparable)xValue).CompareTo(yValue);
            }
            else if (xValue.Equals(yValue))
            {
                result = 0;
            }
            else result = xValue.ToString().CompareTo(yValue.ToString());
            return result;
        }

        private int CompareDescending(object xValue, object yValue)
        {
            // Negating reverses the order: comparing 3 with 5 gives a positive value here.
            return CompareAscending(xValue, yValue) * -1;
        }
        private object GetPropertyValue(T value, string property)
        {
            PropertyInfo propertyInfo = value.GetType().GetProperty(property);
            return propertyInfo.GetValue(value, null);
        }
    }
}
