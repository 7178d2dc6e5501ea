// Stand-in for PastelStudios' Android account plugin (PastelStudios.Unity.Plugin): reads the device's
// accounts. Off an Android device there are none, so the list is empty.
using System.Collections.Generic;

namespace PastelStudios.Unity.Plugin
{
	public class Account
	{
		internal string email, type;
		public string getEmail() { return email; }
		public string getType() { return type; }
	}

	public static class AndroidAccountReader
	{
		public static List<Account> getAccountEmails() { return new List<Account>(); }
	}
}
