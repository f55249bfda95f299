// Stand-in for the client's wrapper of the Windows credential vault, which Linux lacks. It keeps
// credentials per target for this process only; compiled into CALDEMEX, whose internal enums it takes.
// Members are those the client calls, under both of the names it calls them by.
using System.Collections.Generic;
using PriorityLevels;
using PromptOptions;

namespace ns135
{
    internal sealed class CredentialStore
    {
        private static readonly Dictionary<string, KeyValuePair<string, string>> vault = new Dictionary<string, KeyValuePair<string, string>>();

        public string Target { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Description { get; set; }
        public OptionCode PersistanceType { get; set; }
        public PriorityLevel Type { get; set; }

        public bool CredentialExists()
        {
            lock (vault)
                return Target != null && vault.ContainsKey(Target);
        }

        /// <summary>
        /// Fills Username and Password from the stored entry; false when there is none.
        /// </summary>
        public bool GetCredentials()
        {
            lock (vault)
            {
                KeyValuePair<string, string> entry;
                if (Target == null || !vault.TryGetValue(Target, out entry))
                    return false;
                Username = entry.Key;
                Password = entry.Value;
                return true;
            }
        }

        /// <summary>
        /// Creates or overwrites the entry for Target.
        /// </summary>
        public bool ModifyCredential()
        {
            lock (vault)
            {
                if (Target == null)
                    return false;
                vault[Target] = new KeyValuePair<string, string>(Username, Password);
                return true;
            }
        }

        public bool DeleteCredentials()
        {
            lock (vault)
                return Target != null && vault.Remove(Target);
        }

        internal bool method_2()
        {
            return ModifyCredential();
        }

        internal bool method_3()
        {
            return DeleteCredentials();
        }

        internal bool method_4()
        {
            return GetCredentials();
        }

        internal bool method_5()
        {
            return CredentialExists();
        }
    }
}
