/*
 * Carries one failed item of a batch operation: its id, its name and a message. It can be built
 * empty or seeded from a package entity.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Velrirex.Console.ClusterServices.PackageService.DTO
{
    /// <summary>
    /// 批量操作失败的Model
    /// </summary>
    public class BatchOperationFailedModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Message { get; set; }

        public BatchOperationFailedModel()
        {

        }
        /// <summary>
        /// A null entity leaves Id and Name null instead of throwing. Message is never set here and
        /// is left to the caller.
        /// </summary>
        public BatchOperationFailedModel(PackageEntity dto)
        {
            Id = dto?.Id.ToString();
            Name = dto?.Name;
        }
    }
}
