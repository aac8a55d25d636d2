/*
 * A serializable record pairing a named decimal rate with a list of Condition objects; it has no
 * logic of its own.
 */
using System;
using System.Collections.Generic;
using GarneRel.RaldaRel.Common.Object;

namespace GarneRel.RaldaRel.Tax {
  [Serializable]
  public class TableBasedTaxRate {

    private List<Condition> conditions;
    private decimal rate;
    private string name;

    public string Name {
      get { return name; }
      set { name = value; }
    }

    public decimal Rate {
      get { return rate; }
      set { rate = value; }
    }

    public List<Condition> Conditions {
      get { return conditions; }
      set { conditions = value; }
    }

    /// <summary>
    /// The list is stored by reference, unchecked, so null is accepted and caller changes show
    /// through Conditions.
    /// </summary>
    public TableBasedTaxRate( string name, List<Condition> conditions, decimal rate ) {
      this.name = name;
      this.conditions = conditions;
      this.rate = rate;
    }
  }
}
