/*
 * Validation attribute that accepts only float, double, decimal or int values strictly above zero.
 * A failure message is formatted with the member's display name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.DataAbstractions
{
public class GreaterThanZeroAttribute : ValidationAttribute
	{
		public GreaterThanZeroAttribute()
		{
		}

		public GreaterThanZeroAttribute(string errorMessage) : base(errorMessage)
		{
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{

			// Starts as false, so a null value fails instead of being skipped.
			bool success = false;

			if (value != null)
			{
				// Matches on the exact runtime type name, so a boxed int is read as System.Int32.
				switch (value.GetType().FullName)
				{
					case "System.Single":
						if ((float)value > 0)
						{
							success = true;
						}
						break;
					case "System.Double":
						if ((double)value > 0)
						{
							success = true;
						}
						break;
					case "System.Decimal":
						if ((decimal)value > 0)
						{
							success = true;
						}
						break;
					case "System.Int32":
						if ((int)value > 0)
						{
							success = true;
						}
						break;

					default:
						// Any other type, such as long or short, throws rather than returning a
						// validation result.
						throw new NotSupportedException(value.GetType().FullName);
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
