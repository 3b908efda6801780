/*
 * Range query over package versions, with one partition for each tenant and resource group. Row
 * keys run up to end inclusive, starting either at start or just after the previous page's last
 * row. Count limits the page size.
 */
using Velrirex.Console.DataAbstractions;
using System;

namespace Velrirex.Console.ClusterServices.PackageService.V1
{
    public class PackageVersionPagedQueryEntity : IRangedQuery
    {
        private readonly Guid currentTenantId;
        private readonly string currentResourceGroupId;
        private readonly long count;
        private readonly string start;
        private readonly string end;
        private readonly string lastPartitionKey;
        private readonly string lastRowKey;

        public PackageVersionPagedQueryEntity(Guid currentTenantId, string currentResourceGroupId, string start, string end, long count, string lastPartitionKey, string lastRowKey)
        {
            this.currentTenantId = currentTenantId;
            this.currentResourceGroupId = currentResourceGroupId;
            this.start = start;
            this.end = end;
            this.count = count;
            this.lastPartitionKey = lastPartitionKey;
            this.lastRowKey = lastRowKey;
        }

        public (string RowKey, bool IsInclusive) GetHighRowKey()
        {
            return (end, true);
        }

        public (string RowKey, bool IsInclusive) GetLowRowKey()
        {
            // Resuming needs both last keys non-empty. The low bound is then lastRowKey exclusive,
            // so the previous page's final row is not returned again.
            if (!string.IsNullOrEmpty(lastPartitionKey) && !string.IsNullOrEmpty(lastRowKey))
            {
                return (lastRowKey, false);
            }
            else
            {
                return (start, true);
            }
        }

        public string GetPartitionKey()
        {
            // The tenant Guid is written as 32 digits without hyphens, then a dash, then the
            // resource group text.
            return $"{currentTenantId:N}-{currentResourceGroupId}";
        }

        public long Count
        {
            // Values from 1 to 999 are used as given; zero, negatives and 1000 or more fall back
            // to 10.
            get => count > 0 && count < 1000 ? count : 10;
        }
    }
}
