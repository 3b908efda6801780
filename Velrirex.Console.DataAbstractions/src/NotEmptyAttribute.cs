/*
 * Validation attribute with the same Guid-only rule as GuidNotEmptyAttribute: a value passes only
 * if it is a Guid other than Guid.Empty.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.DataAbstractions
{
	public class NotEmptyAttribute : ValidationAttribute
	{
		public NotEmptyAttribute()
		{
		}

		public NotEmptyAttribute(string errorMessage) : base(errorMessage)
		{
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{

			bool success = false;

			// Any other type fails here, including a non-empty string.
			if (value != null && value is Guid)
			{
				Guid guid = (Guid)value;
				if (guid != Guid.Empty)
				{
					success = true;
				}
			}


			if (!success)
			{
				return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
			}



			return ValidationResult.Success;

		}
	}
}
