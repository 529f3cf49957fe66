/*
 * Carries the outcome of a change validation: a result type, a message, the list of conflicting
 * entries and an optional suggested default. Every constructor chains to the parameterless one, so
 * any field not set defaults to Invalid, an empty message, an empty list or a null default.
 */
using FENLAVIK.Models.Data.Driver;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Widgets.Driver.DriverParam
{
    public class ValidationResult<T,D> : IValidationResult<T,D>
    {
        public ValidationResultType Result { get; private set; }

        public string Message { get; private set; }

        public List<D> Duplicates { get; private set; }

        public DefaultValue<T> DefaultValue { get; private set; }

        public ValidationResult()
        {
            Result = ValidationResultType.Invalid;
            Message = "";
            Duplicates = new List<D>();
            DefaultValue = null;
        }

        public ValidationResult(ValidationResultType result) : this()
        {
            Result = result;
        }

        public ValidationResult(ValidationResultType result, string message) :this()
        {
            Result = result;
            Message = message;
        }

        /// <summary>
        /// The given items are copied into this object's own list, so later changes to the caller's
        /// list do not show here; a null list makes AddRange throw ArgumentNullException.
        /// </summary>
        public ValidationResult(ValidationResultType result, string message, List<D> duplicates) : this(result, message)
        {
            Duplicates.AddRange(duplicates);
        }

        /// <summary>
        /// Message stays empty on this path, because it chains through the result-only constructor.
        /// </summary>
        public ValidationResult(ValidationResultType result, List<D> duplicates, DefaultValue<T> defaultValue) : this(result)
        {
            Duplicates.AddRange(duplicates);
            DefaultValue = defaultValue;
        }
    }
}
