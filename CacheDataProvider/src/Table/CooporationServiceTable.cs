/*
 * Stores one account record per external service kind, since ServiceKind is the SQLite primary
 * key. Each record holds login, token and plan fields, and the copy constructor clones every field
 * through LocalCopy.
 */
using SQLite;

namespace CacheDataProvider.Table
{
    public class CooporationServiceTable
    {
        /// <summary>
        /// These are the two plan strings the class defines for PaidType; the property itself
        /// accepts any string.
        /// </summary>
        public const string PaidTypeFree = "FREE";
        public const string PaidTypeSummit = "SUMMIT";
        [PrimaryKey]
        public SERVICE_KIND ServiceKind { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string PaidType { get; set; }

        public CooporationServiceTable() { }

        public CooporationServiceTable(CooporationServiceTable service)
        {
            LocalCopy(service);
        }

        /// <summary>
        /// This is a shallow field copy, and a null service throws NullReferenceException.
        /// </summary>
        private void LocalCopy(CooporationServiceTable service)
        {
            this.ServiceKind = service.ServiceKind;
            this.UserID = service.UserID;
            this.Password = service.Password;
            this.AccessToken = service.AccessToken;
            this.RefreshToken = service.RefreshToken;
            this.PaidType = service.PaidType;
        }
    }
}
