// Stand-in for the .NET Framework's System.DirectoryServices.AccountManagement, which Mono does not ship: the
// game asks it only for the given name of the user who runs it (UserPrincipal.Current.GivenName). Without a
// directory service here, the user's account comes from the local account list (/etc/passwd).
using System;
using System.IO;

[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.DirectoryServices.AccountManagement
{
    public class UserPrincipal
    {
        private UserPrincipal(string samAccountName, string givenName)
        {
            this.SamAccountName = samAccountName;
            this.GivenName = givenName;
        }

        /// <summary>The account name of the user.</summary>
        public string SamAccountName { get; private set; }

        /// <summary>The first word of the account's full name, or null when the account has none.</summary>
        public string GivenName { get; private set; }

        /// <summary>
        /// The user the process runs as. The full name is the first comma-separated field of the
        /// fifth field of the user's line in /etc/passwd; throws when the account isn't listed there.
        /// </summary>
        public static UserPrincipal Current
        {
            get
            {
                string user = Environment.UserName;
                foreach (string line in File.ReadAllLines("/etc/passwd"))
                {
                    string[] fields = line.Split(':');
                    if (fields.Length < 5 || fields[0] != user)
                        continue;
                    string fullName = fields[4].Split(',')[0].Trim();
                    string given = fullName.Length == 0 ? null : fullName.Split(' ')[0];
                    return new UserPrincipal(user, given);
                }
                throw new InvalidOperationException("The account " + user + " is not in the local account list.");
            }
        }
    }
}
