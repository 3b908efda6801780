/*
 * Validation attribute that checks a value against the enum type passed to its constructor. A
 * string is parsed by name or number and an enum instance is checked directly. An int is checked
 * only if enableInt was set. Null fails, and an unparseable string ends validation at once.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.DataAbstractions
{
	public class RequiredEnumFieldAttribute : ValidationAttribute
	{
		private Type _enumType;
		private string _errorMessage;
		private bool _enableInt;
		public RequiredEnumFieldAttribute(Type enumType)
		{
			this._enumType = enumType;
		}

		public RequiredEnumFieldAttribute(Type enumType, bool enableInt)
		{
			this._enumType = enumType;
			this._enableInt = enableInt;
		}

		public RequiredEnumFieldAttribute(Type enumType, string errorMessage) : base(errorMessage)
		{
			this._enumType = enumType;
			this._errorMessage = errorMessage;
		}

		protected override ValidationResult IsValid(object value, ValidationContext validationContext)
		{
			bool success = false;

			//校验字符串是否是期望的枚举之一
			if (value != null && value is string strVal)
			{
				if (_enumType.IsEnum)
				{
					try
					{
						// Enum.Parse also accepts numeric strings. For ResourceType, "101" parses
						// to Workflow and passes, while "5" parses but IsDefined rejects it.
						object e = Enum.Parse(_enumType, strVal);
						if (Enum.IsDefined(_enumType, e))
						{
							success = true;
						}
					}
					catch (Exception)
					{
						// 不能将指定的名称字符串转化为对象的枚举时，解析失败；
						ErrorMessage = Localization.Resource.Invalid + " " + Localization.Resource.Field;
						// A parse failure returns at once, skipping the later checks.
						return new ValidationResult(_errorMessage);
					}
				}
			}

			//校验enum实例是否是期望的枚举之一
			if (!success && value != null && value is Enum)
			{
				if (_enumType.IsEnum)
				{
					var enumInst = value as Enum;
					if (Enum.IsDefined(_enumType, enumInst))
					{
						success = true;
					}
				}
			}

			// Plain ints are accepted only when the constructor was given enableInt true.
			if (!success && value != null && _enableInt && value is int val)
			{
				if (_enumType.IsEnum)
				{
					if (Enum.IsDefined(_enumType, val))
					{
						success = true;
					}
				}
			}

			if (!success)
			{
				if (string.IsNullOrEmpty(_errorMessage))
				{
					// Builds a message listing every member name, joined by commas. It is stored
					// in the field, so later failures reuse it.
					_errorMessage = string.Format(Localization.Resource.CanOnlyBe, validationContext.DisplayName, string.Join(",", Enum.GetNames(_enumType)));
				}

				return new ValidationResult(_errorMessage);
			}

			return ValidationResult.Success;
		}
	}
}
