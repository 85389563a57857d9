namespace DeviceApp.Model.SyvoTor.JSON
{
    // NOTE:That the field name in the JSON and the class variables match (for mapping difficulties)
    public class ResponseErrorJson
    {
        public string message;
        /// <summary>
        /// Nullable, so a missing status prints as an empty string before the colon in ToString.
        /// </summary>
        public int? status;
        public string uri;

        public override string ToString()
        {
            return $"{status} : {message}";
        }
    }
}
