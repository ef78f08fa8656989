namespace UsbDiagnosisTool.CommandMethod
{
    using System.Collections.Generic;

    public enum CommandAction
    {
        INFO_TEST = 0,
        SPEED_TEST,
    }

    /// <summary>
    /// Stored as the "PC Level" and "Speed Level" registry values, so the numbers must stay.
    /// </summary>
    public enum TestResult
    {
        UNKNOW_OR_FAIL = 0,
        NOT_SUPPORT = 1,
        PART_SUPPORT = 2,
        All_SUPPORT = 3,
    }

    /// <summary>
    /// What the command line asked for. Fields, because CommandTool fills them by ref.
    /// </summary>
    public class CommandMode
    {
        public bool bIsSilence;
        public string strDeviceName;
        public bool bIsNeedToStopAtLastResultPage;
        public List<CommandAction> ActionList;
    }

    public struct DetectResult
    {
        public TestResult eInfoTestResult;
        public TestResult eSpeedTestResult;
        public string strHostAndPort;
    }
}
