// Stand-in for the maker's bus data checker (torneTec.Common.BusData.Checker), written for this
// project: the importer runs its rules on the model after an import.
namespace torneTec.Common.BusData.Checker.Interfaces
{
    public interface IChecker
    {
        void EnableAllChecks();
    }
}

namespace torneTec.Common.BusData.Checker
{
    using torneTec.Common.BusData.Checker.Interfaces;

    public class BusDataChecker : IChecker
    {
        public bool AllChecksEnabled { get; private set; }

        public void EnableAllChecks()
        {
            this.AllChecksEnabled = true;
        }
    }
}
