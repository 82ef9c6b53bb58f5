// Stand-in for the Windows Script Host COM interop (IWshRuntimeLibrary), for the build only:
// Mono has no COM, so Program.CreateShortcut can't create a real shortcut here. Only the members
// that CreateShortcut calls are declared.
namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string WorkingDirectory { get; set; }

        int WindowStyle { get; set; }

        string IconLocation { get; set; }

        void Save();
    }
}
