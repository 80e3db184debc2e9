using System;
using System.Windows.Forms;
using Communicator.Service;

namespace TalbeNia.Service
{
    public enum ServiceState
    {
        Ready,
        Run
    }

    public enum NetworkLayer
    {
        ControlLayer = 0xB1,
        SetLayer = 0xB2,
        ModuleLayer = 0xB4,
        LocalLayer = 0xB6
    }

    /// <summary>
    /// Values of the reset-mode message 0x200C.
    /// </summary>
    public enum ResetType
    {
        Undefined = 0,
        SystemResetNormalSilentMode = 1,
        SystemResetEraseData = 2,
        SystemResetGatewayMode = 3
    }

    /// <summary>
    /// The project the program works for: its model key and the site's regional name.
    /// </summary>
    public class ProjectInfo
    {
        public string Key;
        public string RegionalName;
    }

    /// <summary>
    /// Holds the program's services. Initialize creates them in an order that lets each
    /// constructor find the services it subscribes to; Start shows the display rule, opens the
    /// configured port and starts the install-information worker.
    /// </summary>
    public static class ServiceManager
    {
        private static string _displayRulePath;

        public static event EventHandler<ServiceStateEventArgs> ServiceStateChanged;

        public static ConfigService ConfigService { get; private set; }
        public static ProjectInfo CurrentProject { get; private set; }
        public static CommunicationService CommunicationService { get; private set; }
        public static DisplayService DisplayService { get; private set; }
        public static DeviceUpdateService DeviceUpdateService { get; private set; }
        public static DeviceUnitService DeviceUnitService { get; private set; }
        public static ReservedWordService ReservedWordService { get; private set; }
        public static ReportDataService ReportDataService { get; private set; }
        public static EEPROMWriteService EEPROMWriteService { get; private set; }
        /// <summary>Set only while a trend recording runs.</summary>
        public static ExcelRecordService ExcelRecordService { get; set; }

        public static void Initialize()
        {
            ConfigService = new ConfigService(Application.StartupPath + @"\Projects\Settings.xml");
            CurrentProject = new ProjectInfo();
            CurrentProject.Key = ConfigService.ProjectKey;
            CurrentProject.RegionalName = ConfigService.RegionalName;

            CommunicationService = new CommunicationService();
            DisplayService = new DisplayService();
            DeviceUpdateService = new DeviceUpdateService();
            DeviceUnitService = new DeviceUnitService();
            ReservedWordService = new ReservedWordService();
            ReportDataService = new ReportDataService();
            EEPROMWriteService = new EEPROMWriteService();

            // After DeviceUnitService, so a new unit is registered before its first value is shown.
            CommunicationService.EntityReceived += (sender, e) =>
            {
                DisplayService.UpdateDataEntity(e.DataEntity);
                ReservedWordService.UpdateSumOfEntity(e.DataEntity);
            };
            DisplayService.ServiceStarted += (sender, e) => ReservedWordService.Initialize();
        }

        public static bool Start(string displayRulePath)
        {
            _displayRulePath = displayRulePath;
            bool started = DisplayService.Start(displayRulePath);
            CommunicationService.Open(ConfigService.Port);
            OnServiceStateChanged(ServiceState.Run);
            DeviceUnitService.Initialize();
            return started;
        }

        /// <summary>
        /// Forgets the units and the display's contents, so the units are found again from fresh
        /// traffic.
        /// </summary>
        public static void ReInitialize()
        {
            OnServiceStateChanged(ServiceState.Ready);
            ReportDataService.Initialize();
            DisplayService.Start(_displayRulePath);
            OnServiceStateChanged(ServiceState.Run);
            DeviceUnitService.Initialize();
        }

        private static void OnServiceStateChanged(ServiceState state)
        {
            if (ServiceStateChanged != null)
                ServiceStateChanged(null, new ServiceStateEventArgs(state));
        }
    }
}
