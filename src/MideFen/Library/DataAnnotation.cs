/*
 * Runs data-annotation validation on any object and wraps the failures in an
 * EntityValidationResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MideFen.Library
{
    public static class DataAnnotation
    {
        public static EntityValidationResult ValidateEntity<T>(T entity)
        {
            var errors = new List<ValidationResult>();
            var context = new ValidationContext(entity, null, null);
            // Passing true runs every property attribute, not only Required. The bool result is
            // not needed because errors holds the same outcome.
            Validator.TryValidateObject(entity, context, errors, true);
            return new EntityValidationResult(errors);
        }
    }
}
