// Stand-in for the maker's bus data importer (torneTec.Common.BusData.Importer), written for this
// project: it reads the FlexRay part of a FIBEX 3.x file into the BusDataModel.
namespace torneTec.Common.BusData.Importer
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using torneTec.Common.BusData.Checker;
    using torneTec.Common.BusData.Checker.Interfaces;
    using torneTec.Common.BusData.Importer.Interfaces;
    using torneTec.Common.BusData.Model;
    using torneTec.Common.BusData.Model.Interfaces;
    using torneTec.Common.MessageHandler;

    public enum EProtocol
    {
        FlexRay,
    }

    public enum EEntity
    {
        ECU,
        FlexRayCluster,
        FlexRayCommunicationController,
        FlexRayECUConnector,
        FlexRayFrame,
        FlexRayFrameTriggering,
        AbsolutelyScheduledTiming,
        IPDUInstance_2,
        IPDUInstanceTriggeringMapping,
        ISignalIPDU,
    }

    public enum EFileSupportInfo
    {
        Supported,
        NotSupported,
    }

    public enum EBusFileFormat
    {
        Unknown,
        XML,
    }

    public delegate void MessageEventHandler(object sender, MessageEventArguments messageEventArguments);

    /// <summary>
    /// A message of the importer or the checker.
    /// </summary>
    public class MessageEventArguments : EventArgs
    {
        public MessageEventArguments(int mainModuleNumber, int subModuleNumber, int messageId, MessageSeverity messageSeverity, params string[] messageParameters)
        {
            this.MainModuleNumber = mainModuleNumber;
            this.SubModuleNumber = subModuleNumber;
            this.MessageId = messageId;
            this.MessageSeverity = messageSeverity;
            this.MessageParameters = messageParameters;
        }

        public int MainModuleNumber { get; }

        public int SubModuleNumber { get; }

        public int MessageId { get; }

        public MessageSeverity MessageSeverity { get; }

        public string[] MessageParameters { get; }
    }

    public static class BusDataImporterFactory
    {
        public static IModel CreateEmptyDataModel()
        {
            return new BusDataModel();
        }

        public static IBusDataImporter CreateBusDataImporter(IModel model, EProtocol protocol)
        {
            return new BusDataImporter((BusDataModel)model);
        }
    }

    /// <summary>
    /// Reads a FlexRay cluster with its channels, frame triggerings, frames and ECUs from a FIBEX file.
    /// </summary>
    public class BusDataImporter : IBusDataImporter, IBusDataImporterConfiguration
    {
        public const string FibexNamespace = "http://www.asam.net/xml/fbx";

        public const int MainModuleNumber = 20;

        public const int SubModuleNumber = 1;

        private readonly BusDataModel model;

        private BusDataChecker checker;

        public BusDataImporter(BusDataModel model)
        {
            this.model = model;
        }

        public event MessageEventHandler ImportMessage;

        public IBusDataImporterConfiguration Configuration
        {
            get { return this; }
        }

        public ICollection<EEntity> EntitiesToImport { get; } = new List<EEntity>();

        public IChecker EnableChecker()
        {
            this.checker = new BusDataChecker();
            return this.checker;
        }

        /// <summary>
        /// Fills the model with the cluster of the given ID and every ECU that has a connector on its channels,
        /// reports a port that refers to no frame triggering of those channels (message 1), then runs the checker.
        /// </summary>
        public void ImportBusInformationForClusters(string fileName, string clusterName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("fx", FibexNamespace);
            ns.AddNamespace("flexray", "http://www.asam.net/xml/fbx/flexray");
            string Text(XmlNode node, string path) => node.SelectSingleNode(path, ns)?.InnerText;
            int Number(XmlNode node, string path) => XmlConvert.ToInt32(Text(node, path) ?? "0");

            XmlNode clusterNode = document.SelectSingleNode("//fx:CLUSTER[@ID='" + clusterName + "']", ns)
                ?? throw new ArgumentException("Cluster " + clusterName + " not found in " + fileName + ".");
            this.model.Clusters.Add(new FlexRayCluster
            {
                ID = clusterName,
                GColdStartAttempts = Number(clusterNode, "flexray:COLD-START-ATTEMPTS"),
                GMacroPerCycle = Number(clusterNode, "flexray:MACRO-PER-CYCLE"),
                GNumberOfStaticSlots = Number(clusterNode, "flexray:NUMBER-OF-STATIC-SLOTS"),
                GNumberOfMinislots = Number(clusterNode, "flexray:NUMBER-OF-MINISLOTS"),
                GPayloadLengthStatic = Number(clusterNode, "flexray:PAYLOAD-LENGTH-STATIC"),
                GdStaticSlot = Number(clusterNode, "flexray:STATIC-SLOT"),
                GdActionPointOffset = Number(clusterNode, "flexray:ACTION-POINT-OFFSET"),
                GdMinislot = Number(clusterNode, "flexray:MINISLOT"),
                GdMinislotActionPoint = Number(clusterNode, "flexray:MINISLOT-ACTION-POINT-OFFSET"),
                GdSampleClockPeriod = XmlConvert.ToDouble(Text(clusterNode, "flexray:SAMPLE-CLOCK-PERIOD") ?? "0"),
            });

            List<string> channelIds = new List<string>();
            Dictionary<string, FlexRayFrameTriggering> triggerings = new Dictionary<string, FlexRayFrameTriggering>();
            foreach (XmlNode channelRef in clusterNode.SelectNodes("fx:CHANNEL-REFS/fx:CHANNEL-REF/@ID-REF", ns))
            {
                FlexRayChannel channel = new FlexRayChannel { ID = channelRef.Value };
                channelIds.Add(channel.ID);
                foreach (XmlElement triggeringNode in document.SelectNodes("//fx:CHANNEL[@ID='" + channel.ID + "']/fx:FRAME-TRIGGERINGS/fx:FRAME-TRIGGERING", ns))
                {
                    XmlNode frameNode = document.SelectSingleNode("//fx:FRAME[@ID='" + Text(triggeringNode, "fx:FRAME-REF/@ID-REF") + "']", ns);
                    FlexRayFrame frame = new FlexRayFrame { PayloadLength = Number(frameNode, "fx:BYTE-LENGTH") };
                    foreach (XmlNode pduInstanceNode in frameNode.SelectNodes("fx:PDU-INSTANCES/fx:PDU-INSTANCE", ns))
                    {
                        string updateBitPosition = Text(pduInstanceNode, "fx:PDU-UPDATE-BIT-POSITION");
                        frame.IPDUInstances.Add(new IPDUInstance
                        {
                            UpdateBitPosition = XmlConvert.ToUInt32(updateBitPosition ?? "0"),
                            UpdateBitPosition_isSet = updateBitPosition != null,
                        });
                    }

                    FlexRayFrameTriggering triggering = new FlexRayFrameTriggering { ID = triggeringNode.GetAttribute("ID"), Channel = channel, Frame = frame };
                    foreach (XmlNode timingNode in triggeringNode.SelectNodes("fx:TIMINGS/fx:ABSOLUTELY-SCHEDULED-TIMING", ns))
                    {
                        triggering.AbsolutelyScheduledTimings.Add(new AbsolutelyScheduledTiming
                        {
                            SlotId = Number(timingNode, "fx:SLOT-ID"),
                            BaseCycle = Number(timingNode, "fx:BASE-CYCLE"),
                            CycleRepetition = Number(timingNode, "fx:CYCLE-REPETITION"),
                        });
                    }

                    triggerings.Add(triggering.ID, triggering);
                    this.model.FrameTriggerings.Add(triggering);
                }
            }

            foreach (XmlElement ecuNode in document.SelectNodes("//fx:ECU", ns))
            {
                ECU ecu = new ECU { ID = ecuNode.GetAttribute("ID") };
                Dictionary<string, FlexRayCommunicationController> controllers = new Dictionary<string, FlexRayCommunicationController>();
                foreach (XmlElement controllerNode in ecuNode.SelectNodes("fx:CONTROLLERS/fx:CONTROLLER", ns))
                {
                    XmlNode keySlotUsage = controllerNode.SelectSingleNode("flexray:KEY-SLOT-USAGE/*", ns);
                    bool startup = keySlotUsage?.LocalName == "STARTUP-SYNC";
                    bool sync = startup || keySlotUsage?.LocalName == "SYNC";
                    FlexRayCommunicationController controller = new FlexRayCommunicationController
                    {
                        ECU = ecu,
                        PKeySlotId = sync ? XmlConvert.ToInt32(keySlotUsage.InnerText) : 0,
                        PKeySlotUsedForSync = sync,
                        PKeySlotUsedForStartup = startup,
                        PLatestTx = Number(controllerNode, "flexray:LATEST-TX"),
                        PMicroPerCycle = Number(controllerNode, "flexray:MICRO-PER-CYCLE"),
                        PdListenTimeout = Number(controllerNode, "flexray:LISTEN-TIMEOUT"),
                        PdAcceptedStartupRange = Number(controllerNode, "flexray:ACCEPTED-STARTUP-RANGE"),
                    };
                    controllers.Add(controllerNode.GetAttribute("ID"), controller);
                    ecu.CommunicationControllers.Add(controller);
                }

                foreach (XmlNode connectorNode in ecuNode.SelectNodes("fx:CONNECTORS/fx:CONNECTOR", ns))
                {
                    if (!channelIds.Contains(Text(connectorNode, "fx:CHANNEL-REF/@ID-REF")))
                    {
                        continue;
                    }

                    FlexRayECUConnector connector = new FlexRayECUConnector { CommunicationController = controllers[Text(connectorNode, "fx:CONTROLLER-REF/@ID-REF")] };
                    foreach (XmlElement portNode in connectorNode.SelectNodes("fx:INPUTS/fx:INPUT-PORT | fx:OUTPUTS/fx:OUTPUT-PORT", ns))
                    {
                        string reference = Text(portNode, "fx:FRAME-TRIGGERING-REF/@ID-REF");
                        if (!triggerings.TryGetValue(reference, out FlexRayFrameTriggering triggering))
                        {
                            this.ImportMessage?.Invoke(this, new MessageEventArguments(MainModuleNumber, SubModuleNumber, 1, MessageSeverity.Warning, portNode.GetAttribute("ID"), reference));
                            continue;
                        }

                        Port port = new Port { ECUConnector = connector, FrameTriggerings = triggering };
                        (portNode.LocalName == "INPUT-PORT" ? connector.InPorts : triggering.OutPorts).Add(port);
                    }

                    ecu.EcuConnectors.Add(connector);
                }

                if (ecu.EcuConnectors.Count > 0)
                {
                    this.model.ECUs.Add(ecu);
                }
            }

            this.checker?.Check(this.model, this.ImportMessage);
        }
    }
}

namespace torneTec.Common.BusData.Importer.Interfaces
{
    using System.Collections.Generic;
    using torneTec.Common.BusData.Checker.Interfaces;

    public interface IBusDataImporter
    {
        event MessageEventHandler ImportMessage;

        IBusDataImporterConfiguration Configuration { get; }

        void ImportBusInformationForClusters(string fileName, string clusterName);
    }

    public interface IBusDataImporterConfiguration
    {
        ICollection<EEntity> EntitiesToImport { get; }

        IChecker EnableChecker();
    }

    public interface IBusDataFileInformation
    {
        EBusFileFormat FileFormat { get; }

        string FileVersion { get; }

        EFileSupportInfo FileSupportInfo { get; }
    }
}

namespace torneTec.Common.BusData.Importer.Helper
{
    using System.IO;
    using System.Xml;
    using torneTec.Common.BusData.Importer.Interfaces;

    public static class BusDataImporterHelper
    {
        /// <summary>
        /// Tells the format and version of a bus data file and whether the importer reads it: a FIBEX 3.x file.
        /// </summary>
        public static IBusDataFileInformation GetFileInfo(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("Bus data file not found.", fileName);
            }

            BusDataFileInformation info = new BusDataFileInformation();
            XmlDocument document = new XmlDocument();
            try
            {
                document.Load(fileName);
            }
            catch (XmlException)
            {
                return info;
            }

            XmlElement root = document.DocumentElement;
            info.FileFormat = EBusFileFormat.XML;
            info.FileVersion = root.GetAttribute("VERSION");
            if (root.LocalName == "FIBEX" && root.NamespaceURI == BusDataImporter.FibexNamespace && info.FileVersion.StartsWith("3."))
            {
                info.FileSupportInfo = EFileSupportInfo.Supported;
            }

            return info;
        }

        private class BusDataFileInformation : IBusDataFileInformation
        {
            public EBusFileFormat FileFormat { get; set; } = EBusFileFormat.Unknown;

            public string FileVersion { get; set; } = string.Empty;

            public EFileSupportInfo FileSupportInfo { get; set; } = EFileSupportInfo.NotSupported;
        }
    }
}
