/*
 * Contract for a model with an optional validity range and a list of rules of type T.
 */
using System;
using System.Collections.Generic;

namespace Dalmeren.Base.Models
{
    public interface IRecurringModel<T> where T : RecurringRule
    {
        DateTime? ValidFrom { get; set; }
        DateTime? ValidTill { get; set; }

        IList<T> Rules { get; set; }
    }
}
