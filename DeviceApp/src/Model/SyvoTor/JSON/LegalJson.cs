/*
 * Holds a legal-document response as settable properties; nothing here parses, checks or converts
 * values.
 */
namespace DeviceApp.Model.SyvoTor.JSON
{
    public class LegalJson
    {
        public string document_version { get; set; }
        public string internalip { get; set; }
        public string message { get; set; }
        public int status { get; set; }
        public int update_at { get; set; }
        public string version { get; set; }
    }
}
