namespace IMHelper
{
    internal class RegistryResponse
    {
        public bool IsValid { get; set; }
        public string InstalledPath { get; set; }
    }
}
