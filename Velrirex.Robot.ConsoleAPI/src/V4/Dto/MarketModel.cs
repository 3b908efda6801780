/*
 * Public data holder describing a market entry by its id, owning company and connection details,
 * plus a free-form dictionary of string extensions.
 */
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.ConsoleAPI.V4.Dto;

public class MarketModel
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
    public string ApiKey { get; set; }
    public string Url { get; set; }
    public Guid CompanyId { get; set; }
    public IDictionary<string, string> Extensions { get; set; }
}
