/*
 * Builds one AutoMapper configuration that converts between the service's internal entities,
 * models and DTOs and the data-contract, console and workflow types, and exposes it through
 * extension methods. Init must run before any To call, because the shared mapper stays null until
 * then. Init validates every map first, so a member left unmapped fails at startup instead of on
 * first use. Most maps choose which side is checked (source, destination or none) and exclude the
 * fields that have no counterpart.
 */
using System.Linq;
using AutoMapper;
using BraleVex.DataContract;
using BraleVex.DataContract.Robot;
using ConsoleRequestType = Velrirex.Robot.Service.Abstractions.Service.Dto.ConsoleRequestType;
using ConsoleResult = Velrirex.DataType.Console.ConsoleResult;
using DataContractJobStatus = BraleVex.DataContract.Robot.Enums.JobStatus;
using JobStatus = Velrirex.Robot.Service.Abstractions.Model.JobStatus;
using JobVideoRecordType = Velrirex.Robot.Common.Enums.JobVideoRecordType;
using DataContractJobVideoRecordType = BraleVex.DataContract.Robot.Enums.JobVideoRecordType;
using DataContractOnRobotBusyActionEnum = BraleVex.DataContract.Robot.OnRobotBusyActionEnum;
using OnRobotBusyActionEnum = Velrirex.Robot.Service.Abstractions.Entity.OnRobotBusyActionEnum;
using CheckVersionDto = Velrirex.Robot.Service.Abstractions.Service.Dto.CheckVersionDto;
using UpgradeDto = Velrirex.Robot.Service.Abstractions.Service.Dto.UpgradeDto;
using RunJobOptions = Velrirex.Robot.Service.Abstractions.Entity.RunJobOptions;
using System;
using System.Collections.Generic;
using BraleVex.CommonAPI.Models.V3.Agent;
using Velrirex.Robot.Service.BL;
using Velrirex.Robot.Service.Abstractions.Controller.Client.Dto;
using Velrirex.Robot.Workflow.Package;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto;

namespace Velrirex.Robot.Service.Base;

/// <summary>
/// Static holder for the process-wide mapper, so conversions can be written as extension calls on
/// any object.
/// </summary>
public static class Mapper
{
    /// <summary>
    /// Assigned only by Init; calling To earlier dereferences null and throws
    /// NullReferenceException.
    /// </summary>
    private static IMapper _mapper;
    public static void Init()
    {
        // The configuration runs Config once to register every map below.
        var config = new MapperConfiguration(Config);
        // Throws if any map leaves a validated member unmatched, honouring each map's MemberList
        // choice and its DoNotValidate or Ignore entries.
        config.AssertConfigurationIsValid();
        _mapper = config.CreateMapper();
    }

    /// <summary>
    /// Map&lt;T&gt;(object) looks up the map from the runtime type of src to T, so a source type
    /// with no registered map fails here.
    /// </summary>
    public static T To<T>(this object src)
    {
        return _mapper.Map<T>(src);
    }

    /// <summary>
    /// A sequence whose static type converts to IEnumerable&lt;object&gt; binds to this overload
    /// instead of the one above, because it is more specific.
    /// </summary>
    public static IEnumerable<T> To<T>(this IEnumerable<object> src)
    {
        // Select is lazy: each element is mapped only when the result is enumerated, and again on
        // every enumeration.
        return src.Select(To<T>);
    }

    // 创建AutoMapper映射关系
    private static void Config(IMapperConfigurationExpression config)
    {
        // WorkflowPath is kept only for Velrirex-sourced jobs. LogPath and LogFileFullName come
        // through only when AsUserSid is set, so a job with a null or empty AsUserSid reaches the
        // model with no log location.
        config.CreateMap<InternalJob, JobModel>()
            .ForMember(p => p.Id, p => p.MapFrom(q => q.JobId))
            .ForMember(p => p.RunWinUserName, p => p.MapFrom(q => q.ExecuteWindowsUserName))
            .ForMember(p => p.WorkflowPath, p => p.MapFrom(q => q.Source == JobSource.Velrirex ? q.WorkflowPath  :  null))
            .ForMember(p => p.Status, p => p.MapFrom(q => q.ExecutionState))
            .ForMember(p => p.StartTime, p => p.MapFrom(q => q.JobStartTime))
            .ForMember(p => p.LogPath, p => p.MapFrom(q => string.IsNullOrEmpty(q.AsUserSid) ? null : q.LogPath))
            .ForMember(p => p.LogFileFullName, p => p.MapFrom(q => string.IsNullOrEmpty(q.AsUserSid) ? null : q.LogFileFullName))
            .ForMember(p => p.Source, p => p.MapFrom(q => q.Source))
            .ReverseMap();

        // UserKey travels as Password and Name as UserName; ReverseMap applies the same pairs when
        // a UserDto becomes a WindowsUser.
        config.CreateMap<WindowsUser, UserDto>()
            .ForMember(p => p.Password, p => p.MapFrom(q => q.UserKey))
            .ForMember(p => p.UserName, p => p.MapFrom(q => q.Name))
            .ReverseMap();

        // MemberList.Source means every JobModel member must have a JobRecordDto counterpart for
        // validation to pass.
        config.CreateMap<JobModel, JobRecordDto>(MemberList.Source);
        config.CreateMap<BraleVex.DataContract.Robot.Enums.JobStatus, JobStatus>()
            .ReverseMap();

        // Same-named members only, in both directions.
        config.CreateMap<ArgumentsItem, Velrirex.Robot.Service.Abstractions.Service.Dto.ArgumentDto>()
            .ReverseMap();

        // 将LocalPackage对象转换为Robot.PackageDto对象
        config.CreateMap<LocalPackage, Velrirex.Robot.Service.Abstractions.Service.Dto.PackageDto>(MemberList.Source)
            .ForSourceMember(p => p.FileInfo, p => p.DoNotValidate())
            .ForSourceMember(p => p.IsRunAsAdmin, p => p.DoNotValidate())
            .ForSourceMember(p => p.Type, p => p.DoNotValidate())
            .ForMember(p => p.IsRunAsAdmin, p => p.MapFrom(q => q.IsRunAsAdminV2));

        // Id, RobotId, ConsoleFileName, Source and JobId are excluded from source validation, so
        // LogObject need not carry them.
        config.CreateMap<JobLog, LogObject>(MemberList.Source)
            .ForSourceMember(p => p.Id, p => p.DoNotValidate())
            .ForSourceMember(p => p.RobotId, p => p.DoNotValidate())
            .ForSourceMember(p => p.ConsoleFileName, p => p.DoNotValidate())
            .ForSourceMember(p => p.Source, p => p.DoNotValidate())
            .ForSourceMember(p => p.JobId, p => p.DoNotValidate())
            .ReverseMap();

        // 将视频录制枚举类型转换为命令行视频录制枚举类型
        config.CreateMap<JobVideoRecordType, DataContractJobVideoRecordType>();

        // JobId is excluded from source validation, so ReportObject need not carry it.
        config.CreateMap<ReportModel, ReportObject>(MemberList.Source)
            .ForSourceMember(p => p.JobId, p => p.DoNotValidate())
            .ReverseMap();
        // Reverse of the video record enum map above; the AfterMap below depends on it.
        config.CreateMap<DataContractJobVideoRecordType, JobVideoRecordType>();

        // The request's JobModel arrives as JobRecord and is converted through the JobModel to
        // JobRecordDto map.
        config.CreateMap<ReportJobStatusRequest, ReportJobStatusDto>(MemberList.Source)
            .ForMember(p => p.JobRecord, p => p.MapFrom(q => q.JobModel));
        // The nested Type enum needs its own map so the TimeoutSetting map below can convert that
        // member.
        config.CreateMap<Velrirex.Robot.Common.Models.TimeoutSetting.Type,
                TimeoutSettingDto.Type>(MemberList.Source)
            .ReverseMap();
        config.CreateMap<Velrirex.Robot.Common.Models.TimeoutSetting, TimeoutSettingDto>(MemberList.Source)
            .ReverseMap();

        // 将任务选项转换为命令行任务选项对象
        config.CreateMap<RunJobOptions, RunJobOptionDto>(MemberList.Source)
            // 忽略转换的字段
            .ForSourceMember(p => p.VideoRecordOption, p => p.DoNotValidate())
            .ForMember(p => p.EnableRecordVideo, p => p.MapFrom(q => q.VideoRecordOption != null && q.VideoRecordOption.EnableRecord))
            .ForMember(p => p.VideoRecordType, p => p.MapFrom(q => q.VideoRecordOption == null ? JobVideoRecordType.Basic : q.VideoRecordOption.RecordType))
            .ForMember(p => p.IsRunAsAdmin, p => p.MapFrom(q => q.RunAsAdmin));

        // 将命令行任务选项转换为任务选项对象
        config.CreateMap<RunJobOptionDto, RunJobOptions>(MemberList.Destination)
            .ForMember(p => p.VideoRecordOption, p => p.Ignore())
            .ForMember(p => p.RunAsAdmin, p => p.MapFrom(q => q.IsRunAsAdmin))
            .AfterMap((src, des) =>
            {
                // Only the flag decides the result: a RunJobOptions with EnableRecord false and
                // any RecordType becomes a DTO with EnableRecordVideo false, and comes back here
                // with VideoRecordOption null, so the record type is lost on the round trip. A
                // null VideoRecordOption becomes EnableRecordVideo false and VideoRecordType
                // Basic.
                if (src.EnableRecordVideo)
                {
                    // A new object is created each time instead of editing one the destination may
                    // already hold; To runs through the shared mapper, which is already built
                    // while this map executes.
                    des.VideoRecordOption = new VideoRecord
                    {
                        EnableRecord = true,
                        RecordType = To<JobVideoRecordType>(src.VideoRecordType)
                    };
                }
                else
                {
                    // Set explicitly so that mapping onto an existing RunJobOptions clears any
                    // earlier option.
                    des.VideoRecordOption = null;
                }
            });

        // Both directions of the busy-action enum between the data-contract and entity types.
        config.CreateMap<DataContractOnRobotBusyActionEnum, OnRobotBusyActionEnum>()
            .ReverseMap();

        // 将命令行参数转换为任务参数对象
        config.CreateMap<ArgumentItem, Velrirex.Robot.Service.Abstractions.Entity.Argument>(MemberList.Destination)
            .ForMember(p => p.IsRequiredEncryption, p => p.Ignore())
            .ReverseMap();

        // The ids swap roles: the record's JobId becomes the DTO's Id, while the record's own Id
        // becomes RecordId.
        config.CreateMap<JobRecord, JobRecordDto>(MemberList.Source)
            .ForMember(p => p.Id, p => p.MapFrom(q => q.JobId))
            .ForMember(p => p.RecordId, p => p.MapFrom(q => q.Id))
            .ForSourceMember(p => p.TriggerWinUserName, p => p.DoNotValidate())
            .ForSourceMember(p => p.AbortedBy, p => p.DoNotValidate())
            .ForSourceMember(p => p.OutputResult, p => p.DoNotValidate())
            .ForSourceMember(p => p.JobSnapshot, p => p.DoNotValidate())
            .ForSourceMember(p => p.CreatedAt, p => p.DoNotValidate());
        
        //  将命令行任务执行检测版本请求转换为检测版本请求对象
        config.CreateMap<CheckVersionDto, BraleVex.DataContract.Robot.CheckVersionDto>(MemberList.Source);
        // Default validation checks destination members, so each member of the data-contract
        // LicenseInfoDto needs a source counterpart.
        config.CreateMap<Velrirex.Robot.Service.Abstractions.Controller.Client.Dto.LicenseInfoDto, BraleVex.DataContract.Robot.LicenseInfoDto>();
        // MemberList.None turns validation off, so members with no match on either side are left
        // at their defaults without error.
        config.CreateMap<BindConfigDto, BraleVex.DataContract.Robot.RobotBindConfigDto>(MemberList.None);
        // Destination members of ActivateInfoDto are validated against ActivateInfo.
        config.CreateMap<ActivateInfo, BraleVex.DataContract.Robot.ActivateInfoDto>();

        // Every member of the service UpgradeDto must have a counterpart in the data-contract
        // UpgradeDto.
        config.CreateMap<UpgradeDto, BraleVex.DataContract.Robot.UpgradeDto>(MemberList.Source);

        // 将处理结果转换为Console可以解析的格式
        config.CreateMap<Velrirex.Robot.Service.Abstractions.Service.Dto.ConsoleAgentResultDto, ConsoleResult>(MemberList.Source);

        // Source validation requires every console request type member to have a local
        // counterpart.
        config.CreateMap<Velrirex.DataType.Console.ConsoleRequestType, ConsoleRequestType>(MemberList.Source);

        // 将Console的ActivityType转换为本地的ActivityType
        config.CreateMap<Velrirex.DataType.Console.ActivityType, Velrirex.Robot.Service.Abstractions.Service.Dto.ActivityType>(MemberList.Source);

        // 将本地ActivityType转换为Console的ActivityType
        config.CreateMap<Velrirex.Robot.Service.Abstractions.Service.Dto.ActivityType, Velrirex.DataType.Console.ActivityType>(MemberList.Source);

        // The user and session fields, ActivityType and RequestType are excluded from validation,
        // so AgentModel is not required to carry them.
        config.CreateMap<ConsoleAgentRequest, AgentModel>(MemberList.Source)
            .ForSourceMember(s => s.WindowsUserName, p=>p.DoNotValidate())
            .ForSourceMember(s => s.Sid, p=>p.DoNotValidate())
            .ForSourceMember(s => s.UseRandomActivateWorker, p=>p.DoNotValidate())
            .ForSourceMember(s => s.ActivityType, p=>p.DoNotValidate())
            .ForSourceMember(s => s.RequestType, p=>p.DoNotValidate());
        
        // 将Workflow输出转换为Abstractions输出
        config.CreateMap<BraleVex.DataContract.OutputModel, Velrirex.Robot.Service.Abstractions.Model.OutputModel>(MemberList.Destination);

        // 将Robot.WorkflowResultDto转换为任务结果对象
        config.CreateMap<WorkflowResultDto, JobExecuteResult>(MemberList.Source);

        // The executor's step results and the console markets it is given have the same members on
        // both sides.
        config.CreateMap<StepResultDto, Velrirex.Robot.Service.Abstractions.CommonDto.JobStepResultDto>();
        // Destination members of ConsoleMarketURL are matched by name against ConsoleMarketModel.
        config.CreateMap<ConsoleMarketModel, ConsoleMarketURL>();

        // Same user and session exclusions as the agent request map above, applied to saving a
        // shortcut.
        config.CreateMap<SaveShortcutRequest, Shortcut>(MemberList.Source)
            .ForSourceMember(s => s.WindowsUserName, p=>p.DoNotValidate())
            .ForSourceMember(s => s.Sid, p => p.DoNotValidate())
            .ForSourceMember(s => s.UseRandomActivateWorker, p => p.DoNotValidate());
        // Every Shortcut member must have a counterpart in ProxyShortcutDto.
        config.CreateMap<Shortcut, ProxyShortcutDto>(MemberList.Source);
        // Destination members of ProxyConsoleUserDto are validated against ConsoleUser.
        config.CreateMap<ConsoleUser, ProxyConsoleUserDto>();
        // LoginTime and Id are excluded from validation, so a user built from history carries
        // neither.
        config.CreateMap<HistoryConsoleUser, ProxyConsoleUserDto>(MemberList.Source)
            .ForSourceMember(p=>p.LoginTime, p=>p.DoNotValidate())
            .ForSourceMember(p=>p.Id, p=>p.DoNotValidate());

        // Enabled, StartTime and EndTime are ignored, so the resulting DTO keeps their defaults
        // and the caller must set them.
        config.CreateMap<GlobalTaskSchedulerModel, GlobalTaskSchedulerDto>(MemberList.Destination)
            .ForMember(p => p.Enabled, p => p.Ignore())
            .ForMember(p => p.StartTime, p => p.Ignore())
            .ForMember(p => p.EndTime, p => p.Ignore());
    }
}
