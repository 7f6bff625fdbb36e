// Stand-in for the maker's bus data model (torneTec.Common.BusData.Model), written for this
// project: only the entities and members that CBDImporterFacade.cs reads, filled by BusDataImporter.
namespace torneTec.Common.BusData.Model.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The imported bus data.
    /// </summary>
    public interface IModel
    {
        IEnumerable<ICluster> GetClusters();

        IEnumerable<IECU> GetECUs();

        IEnumerable<IFlexRayFrameTriggering> GetFlexRayFrameTriggerings();
    }

    public interface ICluster
    {
        string ID { get; }
    }

    /// <summary>
    /// A FlexRay cluster with its global parameters (g, gd).
    /// </summary>
    public interface IFlexRayCluster : ICluster
    {
        int GColdStartAttempts { get; }

        int GMacroPerCycle { get; }

        int GNumberOfStaticSlots { get; }

        int GNumberOfMinislots { get; }

        int GPayloadLengthStatic { get; }

        int GdStaticSlot { get; }

        int GdActionPointOffset { get; }

        int GdMinislot { get; }

        int GdMinislotActionPoint { get; }

        double GdSampleClockPeriod { get; }
    }

    public interface IECU
    {
        string ID { get; }

        IList<IFlexRayCommunicationController> CommunicationControllers { get; }

        IList<IFlexRayECUConnector> EcuConnectors { get; }
    }

    /// <summary>
    /// A FlexRay controller with its node parameters (p, pd).
    /// </summary>
    public interface IFlexRayCommunicationController
    {
        IECU ECU { get; }

        int PKeySlotId { get; }

        bool PKeySlotUsedForSync { get; }

        bool PKeySlotUsedForStartup { get; }

        int PLatestTx { get; }

        int PMicroPerCycle { get; }

        int PdListenTimeout { get; }

        int PdAcceptedStartupRange { get; }
    }

    public interface IFlexRayECUConnector
    {
        IFlexRayCommunicationController CommunicationController { get; }

        IList<IPort> InPorts { get; }
    }

    /// <summary>
    /// An input or output port of a connector and the frame triggering it receives or sends.
    /// </summary>
    public interface IPort
    {
        IFlexRayECUConnector ECUConnector { get; }

        IFrameTriggering FrameTriggerings { get; }
    }

    public interface IFrameTriggering
    {
        string ID { get; }

        IList<IPort> OutPorts { get; }
    }

    public interface IFlexRayFrameTriggering : IFrameTriggering
    {
        IList<IAbsolutelyScheduledTiming> AbsolutelyScheduledTimings { get; }

        IFlexRayChannel Channel { get; }

        IFlexRayFrame Frame { get; }
    }

    public interface IAbsolutelyScheduledTiming
    {
        int SlotId { get; }

        int BaseCycle { get; }

        int CycleRepetition { get; }
    }

    public interface IFlexRayChannel
    {
        string ID { get; }
    }

    public interface IFlexRayFrame
    {
        int PayloadLength { get; }

        IList<IIPDUInstance> IPDUInstances { get; }
    }

    public interface IIPDUInstance
    {
        uint UpdateBitPosition { get; }

        bool UpdateBitPosition_isSet { get; }
    }
}

namespace torneTec.Common.BusData.Model
{
    using System.Collections.Generic;
    using torneTec.Common.BusData.Model.Interfaces;

    public class BusDataModel : IModel
    {
        public List<ICluster> Clusters { get; } = new List<ICluster>();

        public List<IECU> ECUs { get; } = new List<IECU>();

        public List<IFlexRayFrameTriggering> FrameTriggerings { get; } = new List<IFlexRayFrameTriggering>();

        public IEnumerable<ICluster> GetClusters()
        {
            return this.Clusters;
        }

        public IEnumerable<IECU> GetECUs()
        {
            return this.ECUs;
        }

        public IEnumerable<IFlexRayFrameTriggering> GetFlexRayFrameTriggerings()
        {
            return this.FrameTriggerings;
        }
    }

    public class FlexRayCluster : IFlexRayCluster
    {
        public string ID { get; set; }

        public int GColdStartAttempts { get; set; }

        public int GMacroPerCycle { get; set; }

        public int GNumberOfStaticSlots { get; set; }

        public int GNumberOfMinislots { get; set; }

        public int GPayloadLengthStatic { get; set; }

        public int GdStaticSlot { get; set; }

        public int GdActionPointOffset { get; set; }

        public int GdMinislot { get; set; }

        public int GdMinislotActionPoint { get; set; }

        public double GdSampleClockPeriod { get; set; }
    }

    public class ECU : IECU
    {
        public string ID { get; set; }

        public IList<IFlexRayCommunicationController> CommunicationControllers { get; } = new List<IFlexRayCommunicationController>();

        public IList<IFlexRayECUConnector> EcuConnectors { get; } = new List<IFlexRayECUConnector>();
    }

    public class FlexRayCommunicationController : IFlexRayCommunicationController
    {
        public IECU ECU { get; set; }

        public int PKeySlotId { get; set; }

        public bool PKeySlotUsedForSync { get; set; }

        public bool PKeySlotUsedForStartup { get; set; }

        public int PLatestTx { get; set; }

        public int PMicroPerCycle { get; set; }

        public int PdListenTimeout { get; set; }

        public int PdAcceptedStartupRange { get; set; }
    }

    public class FlexRayECUConnector : IFlexRayECUConnector
    {
        public IFlexRayCommunicationController CommunicationController { get; set; }

        public IList<IPort> InPorts { get; } = new List<IPort>();
    }

    public class Port : IPort
    {
        public IFlexRayECUConnector ECUConnector { get; set; }

        public IFrameTriggering FrameTriggerings { get; set; }
    }

    public class FlexRayFrameTriggering : IFlexRayFrameTriggering
    {
        public string ID { get; set; }

        public IList<IPort> OutPorts { get; } = new List<IPort>();

        public IList<IAbsolutelyScheduledTiming> AbsolutelyScheduledTimings { get; } = new List<IAbsolutelyScheduledTiming>();

        public IFlexRayChannel Channel { get; set; }

        public IFlexRayFrame Frame { get; set; }
    }

    public class AbsolutelyScheduledTiming : IAbsolutelyScheduledTiming
    {
        public int SlotId { get; set; }

        public int BaseCycle { get; set; }

        public int CycleRepetition { get; set; }
    }

    public class FlexRayChannel : IFlexRayChannel
    {
        public string ID { get; set; }
    }

    public class FlexRayFrame : IFlexRayFrame
    {
        public int PayloadLength { get; set; }

        public IList<IIPDUInstance> IPDUInstances { get; } = new List<IIPDUInstance>();
    }

    public class IPDUInstance : IIPDUInstance
    {
        public uint UpdateBitPosition { get; set; }

        public bool UpdateBitPosition_isSet { get; set; }
    }
}
