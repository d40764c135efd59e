namespace welnoTia.Milestone.Federated.Shared.Models
{
    /// <summary>
    /// Where a camera lives relative to the site logged in to.
    /// </summary>
    public enum MilestoneItemType
    {
        None,
        LocalCamera,
        FederatedCamera,
        InterConnectCamera
    }

    /// <summary>
    /// What a node of the camera tree stands for.
    /// </summary>
    public enum TreeViewModelObjectType
    {
        None,
        MilestoneSite,
        Folder,
        Camera
    }

    /// <summary>
    /// Custom commands the service accepts; the value is the command code.
    /// </summary>
    public enum ServiceCustomCommands
    {
        RestartMaster = 131
    }
}
