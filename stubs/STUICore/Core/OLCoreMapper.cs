// Stand-in for the channel to the online backup server's core: it signs in with the account's name and password
// to the accounts kept by CloudAccountService.CloudAccountStore and answers about the machines bound to it.
namespace STUICore.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using CloudAccountService;
    using STUIViews;

    public class OLCoreMapper
    {
        private string login;

        /// <summary>
        /// Opens the channel: the status holds Member when the name and password are those of an account
        /// </summary>
        public void InitializeChannel(OLAccount account, ref UserStatusEnum status)
        {
            var cloudAccount = account == null ? null : CloudAccountStore.SignIn(account.Login, account.PassWord);
            this.login = cloudAccount == null ? null : cloudAccount.Login;
            status = cloudAccount == null ? UserStatusEnum.None : UserStatusEnum.Member;
        }

        /// <summary>
        /// Whether the account has a machine with this service tag, and its ID; false when the channel is not open
        /// </summary>
        public bool CheckMemberMachineLicense(string serviceTag, out bool existingMachine, out string machineAuth)
        {
            var machine = this.Machines().FirstOrDefault(m => !string.IsNullOrEmpty(serviceTag) && m.ServiceTag == serviceTag);
            existingMachine = machine != null;
            machineAuth = machine == null ? string.Empty : machine.MachineAuth;
            return this.login != null;
        }

        public List<OLMachine> GetMachinesEx()
        {
            return this.Machines().Select(m => new OLMachine { Archive = m.Archive, LicenseCode = m.LicenseCode ?? string.Empty, MachineAuth = m.MachineAuth }).ToList();
        }

        /// <summary>
        /// The server's session would now act for that machine; none of the channel's answers depends on it
        /// </summary>
        public void SetActiveMachine(object machineAuth)
        {
        }

        /// <summary>
        /// Records the licence key on the account's machine that has the service tag
        /// </summary>
        public bool UpdateLicenseKey(OLAccountSettings settings)
        {
            return this.Machines().Any(m => m.ServiceTag == settings.servicetag)
                && CloudAccountStore.Update(this.login, a => a.Machines.Where(m => m.ServiceTag == settings.servicetag).ToList().ForEach(m => m.LicenseCode = settings.licensekey));
        }

        public void CloseChannel()
        {
            this.login = null;
        }

        private IEnumerable<CloudMachine> Machines()
        {
            var cloudAccount = this.login == null ? null : CloudAccountStore.Find(this.login);
            return cloudAccount == null ? Enumerable.Empty<CloudMachine>() : cloudAccount.Machines;
        }
    }
}
