/*
 * Validation attribute that checks how many elements a collection has against a minimum and a
 * maximum, both inclusive. It reads the value through the non-generic ICollection interface. The
 * constructors choose the bounds and, where given, the error message returned on failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.DataAbstractions
{
	public class CollectionCountAttribute : ValidationAttribute
	{
		private readonly int _minimumCount;
		private readonly int _maximumCount;
		private readonly string _errorMessage;

		/// <summary>
		/// With this constructor both bounds stay 0, so only null or an empty collection passes.
		/// </summary>
		public CollectionCountAttribute()
		{
		}

		public CollectionCountAttribute(int maximumCount, int minimumCount = 0)
		{
			this._maximumCount = maximumCount;
			this._minimumCount = minimumCount;
		}

		public CollectionCountAttribute(int maximumCount, string errorMessage) : base(errorMessage)
		{
			this._maximumCount = maximumCount;
			this._errorMessage = errorMessage;
		}

		public CollectionCountAttribute(int maximumCount, int minimumCount, string errorMessage) : base(errorMessage)
		{
			this._maximumCount = maximumCount;
			this._minimumCount = minimumCount;
			this._errorMessage = errorMessage;
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{

			bool success = true;

			// A null value is not counted and passes.
			if (value != null)
			{
				var collection = value as System.Collections.ICollection;
				// A value that is not an ICollection fails. With bounds 0 and 20, a list of 21
				// items fails and a list of 20 passes.
				if (collection == null || collection.Count<_minimumCount || collection.Count>_maximumCount)
				{
					success = false;
				}
			}


			if (!success)
			{
				return new ValidationResult(this._errorMessage);
			}
			return ValidationResult.Success;

		}
	}
}
