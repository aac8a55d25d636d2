/*
 * Holds a named tax rate and the list of conditions tied to it, as a serializable record whose
 * values the constructor sets and the properties can replace.
 */
using System;
using System.Collections.Generic;
using RaldaRel.OpenSource.Core;

namespace RaldaRel.OpenSource.Tax
{
    [Serializable]
    public class TableBasedTaxRate
    {
        private List<Condition> conditions;
        private decimal rate;
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
 
	    public decimal Rate
	    {
		    get { return rate;}
		    set { rate = value;}
	    }

	    public List<Condition> Conditions
	    {
		    get { return conditions;}
		    set { conditions = value;}
	    }

        public TableBasedTaxRate(string name, List<Condition> conditions, decimal rate)
        {
            this.name = name;
            // The list is stored by reference, not copied, so later changes made through the
            // caller's list or the Conditions property show here.
            this.conditions = conditions;
            this.rate = rate;
        }
    }
}
