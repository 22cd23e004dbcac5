/*
 * Holds details of one installed program as text: display name and version, install location,
 * uninstall command, executable path and icon.
 */
namespace DALMEVIA.VALMENO.BLL.Model
{
    public class RegistryModel
    {
        public string displayName { get; set; }
        public string installLocation { get; set; }
        public string uninstallString { get; set; }
        public string displayVersion { get; set; }
        public string applicationExePath { get; set; }
        public string icon { get; set; }
    }
}
