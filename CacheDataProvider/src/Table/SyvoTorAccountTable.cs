/*
 * A sqlite-net row holding a user account: login ID, password, access and ID tokens, account type
 * and nickname, under an auto-increment ID. The copy constructor assigns the fields it lists one
 * by one.
 */
using SQLite;

namespace CacheDataProvider.Table
{
	public class SyvoTorAccountTable
	{
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		public string UserID { get; set; }

		public string UserPassword { get; set; }

		public string AccessToken { get; set; }

		public ACCOUNT_TYPE AccountType { get; set; }

		public string IdToken { get; set; }

		public string NickName { get; set; }

		public SyvoTorAccountTable()
		{
		}

		public SyvoTorAccountTable(SyvoTorAccountTable table)
		{
			this.ID = table.ID;
			this.UserID = table.UserID;
			this.UserPassword = table.UserPassword;
			this.AccessToken = table.AccessToken;
			this.AccountType = table.AccountType;
			this.IdToken = table.IdToken;
		}
	}
}
