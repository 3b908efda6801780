/*
 * Paged queries for packages and their versions, with the results they return. Both request types
 * inherit PageIndex and PageSize from PagedListRequestDTO. A version carries its id, version
 * string, description and argument list.
 */
using System;
using System.Collections.Generic;
using Velrirex.Console.Framework.DTO;

namespace Velrirex.Console.ClusterServices.PackageService
{
    public class QueryPackageRequestV2DTO : PagedListRequestDTO
    {
    }

    public class QueryPackageVersionRequestV2DTO : PagedListRequestDTO
    {
    }

    public class PackageV2DTO
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }

    public class PackageVersionV2DTO
    {
        public Guid Id { get; set; }

        public string Version { get; set; }

        public string Description { get; set; }

        public IList<PackageVersionArgument> Arguments { get; set; }
    }
}
