namespace Shared
{
    /// <summary>
    /// What an entry of the launcher installs; the form keys rows, the prerequisite step and the
    /// "Open Application" box off it.
    /// </summary>
    public enum InstallerType
    {
        PreRequisites,
        MilestoneHubServer,
        MilestoneHubService,
        MIP
    }
}
