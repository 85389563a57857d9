/*
 * Account built from an AccountJson, adding an AccountType that neither constructor sets.
 */
using DeviceApp.Model.SyvoTor.JSON;
using CacheDataProvider;
namespace DeviceApp.Model.SyvoTor
{
	public class Account : AccountJson
	{
		public ACCOUNT_TYPE AccountType { get; set; }

		public Account() { }
		public Account(AccountJson account) : base(account) { }
	}
}
