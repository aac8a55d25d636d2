using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GarneRel.RaldaRel.Common
{


    /// <summary>
    /// This class is used to make all validation controls within the user control 
    /// belongs to certain validatin group. The controls on the aspx page is still the same as before, though.
    /// You still specify the validation group on the validation controls in the 
    /// control, and in the code file, in the constructor, set the ValidationGroup to 
    /// the same validaiton group, this will make all the validation controls in the user 
    /// control part of the same validation group. 
    /// </summary>
    public class ValidatableUserControl : UserControl
    {
        /// <summary>
        /// This property has a setter only. It pushes the group down to the validators and keeps no
        /// value of its own.
        /// </summary>
        public virtual string ValidationGroup
        {
            set
            {
                // Only direct children are scanned. Validators nested inside other controls keep
                // their own group.
                foreach (Control c in this.Controls)
                {
                    if (c is BaseValidator)
                    {
                        ((BaseValidator)c).ValidationGroup = value;
                    }

                }

            }
        }


        public virtual string ErrorMessagePrefix
        {
            set
            {
                foreach (Control c in this.Controls)
                {
                    // The prefix is added in front of the current message, so setting this twice
                    // adds the prefix twice.
                    if (c is BaseValidator)
                    {
                        ((BaseValidator)c).ErrorMessage = value + ((BaseValidator)c).ErrorMessage;
                    }

                }

            }
        }

    }
}
