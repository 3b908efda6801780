/*
 * Asynchronous shortcut store. It gets a shortcut by id, queries by name, saves from a request,
 * deletes by id, and executes a request, returning a string. Every call takes an optional
 * CancellationToken that defaults to none.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
	public interface IShortcutService : IService
	{
		Task<Shortcut> GetAsync(string id, CancellationToken token = default);
		Task<List<Shortcut>> QueryAsync(string name, CancellationToken token = default);
		Task<string> ExecuteAsync(ExecuteShortcutRequest req, CancellationToken token = default);
		Task<Shortcut> SaveAsync(SaveShortcutRequest req, CancellationToken token = default);
		Task DeleteAsync(string id, CancellationToken token = default);
	}
}
