using System.Threading.Tasks;

namespace welnoTia.Milestone.Federated.Shared.Interfaces
{
    /// <summary>
    /// A manager that is started once by its master and closed when the master closes.
    /// </summary>
    public interface IInitClose
    {
        Task<bool> InitAsync();
        void Close();
    }
}
