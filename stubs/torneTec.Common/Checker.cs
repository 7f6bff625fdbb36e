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
    using torneTec.Common.BusData.Importer;
    using torneTec.Common.BusData.Model.Interfaces;
    using torneTec.Common.MessageHandler;

    public class BusDataChecker : IChecker
    {
        public const int SubModuleNumber = 2;

        public bool AllChecksEnabled { get; private set; }

        public void EnableAllChecks()
        {
            this.AllChecksEnabled = true;
        }

        /// <summary>
        /// Reports, with the checker as sender, each timing of a frame triggering whose slot id
        /// lies outside 1..2047 (message 1) or that no ECU sends (message 2).
        /// </summary>
        public void Check(IModel model, MessageEventHandler report)
        {
            if (!this.AllChecksEnabled || report == null)
            {
                return;
            }

            foreach (IFlexRayFrameTriggering triggering in model.GetFlexRayFrameTriggerings())
            {
                foreach (IAbsolutelyScheduledTiming timing in triggering.AbsolutelyScheduledTimings)
                {
                    string[] parameters = { triggering.ID, timing.SlotId.ToString() };
                    if (timing.SlotId < 1 || timing.SlotId > 2047)
                    {
                        report(this, new MessageEventArguments(BusDataImporter.MainModuleNumber, SubModuleNumber, 1, MessageSeverity.Error, parameters));
                    }

                    if (triggering.OutPorts.Count == 0)
                    {
                        report(this, new MessageEventArguments(BusDataImporter.MainModuleNumber, SubModuleNumber, 2, MessageSeverity.Warning, parameters));
                    }
                }
            }
        }
    }
}
