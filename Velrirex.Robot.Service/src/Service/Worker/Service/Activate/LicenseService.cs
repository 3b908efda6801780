using BraleVex.CommonLib;
using BraleVex.DataContract.Robot;
using Velrirex.Robot.Config;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Worker.Provider;
using License = Velrirex.Robot.Service.Abstractions.Model.License;

namespace Velrirex.Robot.Service.Worker.Service.Activate
{
    /// <summary>
    /// This machine's code and the licence text set on it. The text is read through the licence
    /// provider, which has no key to verify a licence with (the project makes none) and refuses
    /// every text, so no licence is valid here. A valid licence is checked again every hour; past
    /// its end it becomes Expired and OnLicenseExpiredEvent is raised.
    /// </summary>
    public class LicenseService : ServiceBase, ILicenseService
    {
        private readonly ILicenseProvider _provider = new LicenseProvider();
        private LicenseInfo _info;
        private Timer _timer;

        public event Action<DateTime, string> OnLicenseExpiredEvent;

        public LicenseService(IServiceCenter center, string sid, UserContext userContext, Autofac.IContainer container, ServiceConfig? config) : base(center, sid, userContext, config)
        {
        }

        public override Task Init() => Task.CompletedTask;

        public License? Info => _info is { } info && Status == LicenseStatus.Valid ? new License { ActivateTime = info.NotBefore, ExpireTime = info.NotAfter } : null;

        public LicenseStatus Status { get; private set; } = LicenseStatus.Invalid;

        public string MachineCode => GlobalConfig.DeviceMachineCode;

        public string LicenseText { get; private set; }

        public void Set(string licenseText, bool throwException = false)
        {
            Status = Read(licenseText, out _info);
            LicenseText = licenseText;
            if (throwException && Status != LicenseStatus.Valid)
            {
                throw new WorkerException(ErrorCodes.InvalidLicense);
            }
        }

        public void Validate(string licenseText)
        {
            if (Read(licenseText, out _) != LicenseStatus.Valid)
            {
                throw new WorkerException(ErrorCodes.InvalidLicense);
            }
        }

        public void Clear()
        {
            Status = LicenseStatus.Invalid;
            LicenseText = null;
            _info = null;
        }

        public void Start()
        {
            _timer ??= new Timer(_ => VerifyLicense(), null, TimeSpan.FromHours(1), TimeSpan.FromHours(1));
        }

        public bool VerifyLicense()
        {
            if (Status == LicenseStatus.Valid && _info is { } info && DateTime.Now > info.NotAfter)
            {
                Status = LicenseStatus.Expired;
                OnLicenseExpiredEvent?.Invoke(info.NotAfter, LicenseText);
            }
            return Status == LicenseStatus.Valid;
        }

        private LicenseStatus Read(string licenseText, out LicenseInfo info)
        {
            if (!_provider.TryGet(licenseText, MachineCode, Sid, out info))
            {
                return LicenseStatus.Invalid;
            }
            return DateTime.Now > info.NotAfter ? LicenseStatus.Expired : LicenseStatus.Valid;
        }
    }
}
