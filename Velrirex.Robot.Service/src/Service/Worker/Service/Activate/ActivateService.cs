using BraleVex.CommonLib;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.ConsoleCommunication.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;

namespace Velrirex.Robot.Service.Worker.Service.Activate
{
    /// <summary>
    /// How the robot is activated: Local by a licence text (held by the licence service) or
    /// Console by binding to a console. The activation is kept in the user's common config file
    /// Consts.LicenseSettingFileName and read again at start; a Local one counts while its licence
    /// is valid, a Console one while the robot is bound to a console that licenses it.
    /// </summary>
    public class ActivateService : ServiceBase, IActivateService
    {
        private ActivateModel _model;

        public ActivateService(IServiceCenter center, string sid, UserContext userContext, Autofac.IContainer container, ServiceConfig? config) : base(center, sid, userContext, config)
        {
        }

        public override Task Init()
        {
            _model = GetActivateConfig();
            if (_model?.ActivateType == Common.Enums.ActivateType.Local)
            {
                ServiceCenter.LicenseService.Set(_model.License);
                ServiceCenter.LicenseService.Start();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The saved activation while it counts, else null.
        /// </summary>
        private ActivateModel Activated
        {
            get
            {
                var model = _model;
                var activated = model?.ActivateType switch
                {
                    Common.Enums.ActivateType.Local => ServiceCenter.LicenseService.VerifyLicense(),
                    Common.Enums.ActivateType.Console => ServiceCenter.ConsoleCommunicationService is { IsBound: true, IsLicensed: true },
                    _ => false
                };
                return activated ? model : null;
            }
        }

        public bool IsActivated => Activated != null;

        public Common.Enums.ActivateType? ActivateType => Activated?.ActivateType;

        public Sku? Sku => Activated?.Sku;

        private IConsoleCommunicationService ConsoleService => ServiceCenter.ConsoleCommunicationService ?? throw new WorkerException(ErrorCodes.DisconnectWithConsole);

        /// <summary>
        /// Activates by console through a bind that activates, or else by the licence text, which
        /// must be valid; then keeps the activation.
        /// </summary>
        public void Activate(ActivateRequestModel model)
        {
            if (model.ActivateType == Common.Enums.ActivateType.Console)
            {
                ConsoleService.Bind(new BindRequest { BindKey = model.ConnectionString, IsActivate = true, Sku = model.Sku, Version = model.ConsoleVersion, Properties = model.Properties });
            }
            else
            {
                ServiceCenter.LicenseService.Validate(model.License);
                ServiceCenter.LicenseService.Set(model.License);
                ServiceCenter.LicenseService.Start();
            }
            var activateModel = new ActivateModel(model);
            ServiceCenter.ConfigService.SaveUserCommonConfig(Sid, Consts.LicenseSettingFileName, activateModel);
            _model = activateModel;
        }

        public void Reset()
        {
            _model = null;
            ServiceCenter.LicenseService.Clear();
            ServiceCenter.ConfigService.DeleteUserCommonConfig(Sid, Consts.LicenseSettingFileName);
        }

        public ActivateModel GetActivateConfig() => ServiceCenter.ConfigService.GetUserCommonConfig<ActivateModel>(Sid, Consts.LicenseSettingFileName);

        /// <summary>
        /// Only a console activation has a quota, the console's floating one; any other takes none.
        /// </summary>
        public Task<bool> AcquireQuota(CancellationToken token) => _model?.ActivateType == Common.Enums.ActivateType.Console ? ConsoleService.AcquireQuota(token) : Task.FromResult(true);

        public Task ReleaseQuota(CancellationToken token) => _model?.ActivateType == Common.Enums.ActivateType.Console ? ConsoleService.ReleaseQuota(token) : Task.CompletedTask;
    }
}
