using System.Collections.Generic;

namespace Velrirex.Robot.ConsoleAPI.V4.Dto;

/// <summary>
/// Current user profile returned by the console; the Chinese summaries read email, phone, user id,
/// user name and extended user info.
/// </summary>
internal class CompanyUserSelfDto
{
    /// <summary>
    /// 邮箱
    /// </summary>
    public string Email { get; set; }

    /// <summary>
    /// 手机
    /// </summary>
    public string PhoneNumber { get; set; }

    /// <summary>
    /// 用户id
    /// </summary>
    public string UserId { get; set; }

    /// <summary>
    /// 用户名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 用户扩充信息
    /// </summary>
    public Dictionary<string, string> UserExtensionInfo { get; set; }
}
