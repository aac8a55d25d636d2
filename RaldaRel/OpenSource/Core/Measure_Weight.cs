/*
 * Binds the generic Measure operations to the "Measure_Weight" stored procedure name. Each method
 * forwards to the base overload that takes the name. Because they use new rather than override, a
 * call through Measure itself does not reach these versions.
 */
using System;
using System.Collections.Generic;
namespace RaldaRel.OpenSource.Core {
    public class Measure_Weight : Measure {
        private const string SprocName = "Measure_Weight";

        public new static List<Measure> GetAll() {
            return GetAll(SprocName);
        }

        public new static int Add(string measureName, int sortOrder) {
            return Add(SprocName, measureName, sortOrder);
        }

        public new static void Update(int Id, string measureName, int sortOrder) {
            Update(SprocName, Id, measureName, sortOrder);
        }

        public new static void Delete(int Id) {
            Delete(SprocName, Id);
        }
    }
}
