/*
 * Marks pipeline configuration errors; the order base class rethrows it instead of setting the
 * order to Problem.
 */
using System;

namespace RaldaRel.Commercial.OrderPipeline
{
    public class OrderProcessorExecption: ApplicationException
    {
        public OrderProcessorExecption(string message) : base(message) { }
    }
}
