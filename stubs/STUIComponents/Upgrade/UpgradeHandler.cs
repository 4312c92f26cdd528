// Stand-in for the licence server and the Premium licence of this machine. The server refuses every key: a malformed key
// (not four groups of five letters or digits joined by "-") is InvalidKey, a well-formed one KeyRefused. The machine is
// never Premium. Key1 is the machine key the computer holds.
using System.Text.RegularExpressions;
using STUICore.Core;

namespace STUIComponents.Upgrade
{
    public class UpgradeHandler
    {
        private static readonly Regex KeyForm = new Regex("^[A-Z0-9]{5}(-[A-Z0-9]{5}){3}$");

        public delegate void GetKey1Event(string key1);

        public GetKey1Event GetKey1Handler { get; set; }

        public static bool IsSystemUpgraded()
        {
            return false;
        }

        public void GetKey1()
        {
            var key1 = new ComputerDataCollector().GetKey1() ?? string.Empty;
            if (this.GetKey1Handler != null)
            {
                this.GetKey1Handler(key1);
            }
        }

        public ErrorCode UpgradeComputer(string key2)
        {
            return key2 != null && KeyForm.IsMatch(key2) ? ErrorCode.KeyRefused : ErrorCode.InvalidKey;
        }
    }
}
