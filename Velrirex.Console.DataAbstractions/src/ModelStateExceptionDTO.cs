/*
 * Defines the error payloads for HTTP responses. HttpErrorDTO holds a code, a message, optional
 * extra data and a list of FieldErrorInfoDTO. Each FieldErrorInfoDTO groups the
 * ModelStateExceptionDTO entries for one field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velrirex.Console.DataAbstractions
{
	public class FieldErrorInfoDTO
	{
		public FieldErrorInfoDTO()
		{
			// The list is created here, so Errors can be added to at once without a null check.
			this.Errors = new List<ModelStateExceptionDTO>();
		}

		public string Field { get; set; }

		public List<ModelStateExceptionDTO> Errors { get; set; }
	}

	public class HttpErrorDTO
	{
		public HttpErrorDTO()
		{
		}

		public HttpErrorDTO(Enum code, string message)
		{
			// An enum code is stored by its member name, so ResourceType.Robot gives "Robot".
			Code = code.ToString();
			Message = message;
		}

		public HttpErrorDTO(string code, string message)
		{
			Code = code;
			Message = message;
		}

		#region Public Properties

		/// <summary>
		/// 错误码
		/// </summary>
		[Description("error code")]
		public string Code { get; set; }

		/// <summary>
		/// 错误信息
		/// </summary>
		[Description("error message")]
		public string Message { get; set; } = Localization.Resource.HttpStatusCode400;

		/// <summary>
		/// 错误扩展数据（可选）
		/// </summary>
		[Description("extData")]
		public object ExtData { get; set; }

		/// <summary>
		/// 错误列表
		/// </summary>
		[Description("errors")]
		public List<FieldErrorInfoDTO> Errors { get; set; } = new List<FieldErrorInfoDTO>();

		#endregion
	}

	public class ModelStateExceptionDTO
	{
		public string Error { get; set; }

		public object ExtData { get; set; }

		public string ExceptionMessage { get; set; }
	}
}
