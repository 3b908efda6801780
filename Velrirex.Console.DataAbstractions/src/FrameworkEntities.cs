using System;

namespace Velrirex.Console.Framework.Entities
{
	/// <summary>
	/// Base of the console's storage entities: the key alone.
	/// </summary>
	public class BaseEntity<TKey>
	{
		public TKey Id { get; set; }
	}

	/// <summary>
	/// Entity with its creation time.
	/// </summary>
	public class AuditingEntity<TKey> : BaseEntity<TKey>
	{
		public DateTimeOffset CreatedAt { get; set; }
	}

	/// <summary>
	/// Entity saved with a row version checked on update.
	/// </summary>
	public interface IConcurrentControl
	{
		byte[] ETag { get; set; }
	}
}
