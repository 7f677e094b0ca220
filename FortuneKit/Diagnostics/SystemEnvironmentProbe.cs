/*
 * Reads the running PC: OS and .NET descriptions, logical processor count, the physical memory the
 * process may use (GC figure, which honours container limits), and the free space of the drive that
 * holds the app's per-user data folder (%LOCALAPPDATA%\<appName>).
 */
using System.Runtime.InteropServices;

namespace FortuneKit.Diagnostics;

/// <summary>実機の環境を読む <see cref="IEnvironmentProbe"/>。</summary>
public sealed class SystemEnvironmentProbe(string appName) : IEnvironmentProbe
{
    public string OsDescription => RuntimeInformation.OSDescription;

    public int ProcessorCount => Environment.ProcessorCount;

    public long TotalMemoryBytes => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

    public long FreeDiskBytes => new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName)))!).AvailableFreeSpace;

    public string RuntimeDescription => RuntimeInformation.FrameworkDescription;
}
