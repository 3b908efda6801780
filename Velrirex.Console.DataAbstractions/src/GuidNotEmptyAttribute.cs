/*
 * Validation attribute that passes only a Guid value that is not Guid.Empty. Failure messages are
 * formatted with the display name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.DataAbstractions
{
	public class GuidNotEmptyAttribute : ValidationAttribute
	{
		public GuidNotEmptyAttribute()
		{
		}

		public GuidNotEmptyAttribute(string errorMessage) : base(errorMessage)
		{
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{

			// Null, a non-Guid value and Guid.Empty all leave this false and fail.
			bool success = false;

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
