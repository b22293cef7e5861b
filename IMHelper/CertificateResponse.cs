namespace IMHelper
{
    public class CertificateResponse
    {
        public int Id { get; set; }
        public string CertificateName { get; set; }
        public string SubjectName { get; set; }
        public string FriendlyName { get; set; }
        public string ValidDate { get; set; }
    }
}
