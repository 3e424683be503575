/*
 * Pairs a palette's display name with a full path string; both are plain fields with no change
 * notification or checks.
 */
namespace PCB_Client
{
    public class PaletteMode
    {
        private string name;
        private string fullPath;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string FullPath
        {
            get { return fullPath; }
            set { fullPath = value; }
        }
    }
}
