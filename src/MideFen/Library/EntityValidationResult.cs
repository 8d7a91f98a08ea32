using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace MideFen.Library
{
    public class EntityValidationResult
    {
        private readonly List<ValidationResult> _errors;

        public EntityValidationResult(IEnumerable<ValidationResult> errors)
        {
            _errors = errors != null ? errors.ToList() : new List<ValidationResult>();
        }

        public bool HasError
        {
            get { return _errors.Count > 0; }
        }

        // The message of the first failed field, or null when the entity is valid.
        public string HasErrorMessage
        {
            get { return HasError ? _errors[0].ErrorMessage : null; }
        }
    }
}
