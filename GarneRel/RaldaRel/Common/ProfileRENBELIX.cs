/*
 * Adds a typed profile property on top of ASP.NET ProfileBase: a list of strings kept under one
 * profile key and created on first read.
 */
using System.Web.Profile;
using System.Collections.Generic;

namespace GarneRel.RaldaRel.Common
{
    public class ProfileRENBELIX : ProfileBase
    {

        public ProfileRENBELIX()
        {
        }

        #region keys

        const string AdminTreeViewPreferenceKey = "AdminTreeViewPreference";

        #endregion

        public List<string> AdminTreeViewPreference
        {

            get
            {

                // The cast throws InvalidCastException if the stored value is not a List<string>;
                // a null value falls through to the branch below.
                List<string> nodeList = (List<string>)this[AdminTreeViewPreferenceKey];

                if (null == nodeList)
                {
                    nodeList = new List<string>();

                    // Storing the new list back in the profile means later Add or Remove calls on
                    // the returned list change the value the profile saves.
                    this[AdminTreeViewPreferenceKey] = nodeList;

                }
                return nodeList;
            }
        }


    }
}
