namespace torneTec.FbxCtrConfiguration
{
    using System;
    using System.Reflection;
    using System.Collections;
    using System.IO;
    using System.Runtime.InteropServices;
    using torneTec.Common.BusData.Checker.Interfaces;
    using torneTec.Common.BusData.Importer;
    using torneTec.Common.BusData.Importer.Helper;
    using torneTec.Common.BusData.Importer.Interfaces;
    using torneTec.Common.BusData.Model.Interfaces;
    using torneTec.Common.MessageHandler.DotNetAdapter;
    using torneTec.Common.MessageResourceHandler;
    using torneTec.Common.MessageHandler;
    using torneTec.FbxCtrConfiguration.Properties;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Globalization;

    /// <summary>
    /// This is the importer facade class for FIBEX files.
    /// </summary>
    [ComVisible(true)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class CBDImporterFacade : IFbxCtrConfiguration, IFbxPduInformation
    {
        /// <summary>
        /// The name of the import file.
        /// </summary>
        private string FileName;

        /// <summary>
        /// IBusDataImporter object.
        /// </summary>
        private IBusDataImporter BusDataImporter;

        /// <summary>
        /// The file information.
        /// </summary>
        private IBusDataFileInformation FileInfo;

        /// <summary>
        /// The data model.
        /// </summary>
        private IModel DataModel;

        /// <summary>
        /// This is NULL, except if a FlexRay triggering for the requested
        /// transmission slot Id was found.
        /// </summary>
        private IFrameTriggering XcpTriggering;

        /// <summary>
        /// The SelectedEcu.
        /// </summary>
        private IECU SelectedEcu;

        /// <summary>
        /// The SelectedCluster.
        /// </summary>
        private IFlexRayCluster SelectedCluster;

        /// <summary>
        /// The SelectedController.
        /// </summary>
        private IFlexRayCommunicationController SelectedController;

        /// <summary>
        /// The SelectedEcuConnector.
        /// </summary>
        private IFlexRayECUConnector SelectedEcuConnector;

        /// <summary>
        /// DCF message handler.
        /// </summary>
        private IMessageHandler MsgHandler;

        /// <summary>
        /// Data model checker.
        /// </summary>
        private IChecker Checker;

        /// <summary>
        /// Holding all importer messages.
        /// </summary>
        private ArrayList MessageList;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public CBDImporterFacade()
        {
            // The importer is bound to this model when it is created, so every later lookup of
            // clusters, ECUs and frame triggerings reads what the importer wrote into this one
            // instance.
            this.DataModel = BusDataImporterFactory.CreateEmptyDataModel();
            this.BusDataImporter = BusDataImporterFactory.CreateBusDataImporter(
                this.DataModel,
                EProtocol.FlexRay);
            // The handler is subscribed before any import runs, so messages raised during
            // SetClusterId are formatted and queued in MessageList.
            BusDataImporter.ImportMessage += new MessageEventHandler(this.OnImportMessage);
            this.XcpTriggering = null;
            this.SelectedEcu = null;
            this.SelectedCluster = null;
            this.SelectedController = null;
            this.SelectedEcuConnector = null;
            this.FileName = "";
            this.MsgHandler = null;
            this.Checker = null;
            // MessageList works as a first-in, first-out queue of formatted texts, and
            // GetNextImporterMessage removes from the front.
            this.MessageList = new ArrayList();
        }

        /// <summary>
        /// Construct the full name of the checker message resource file.
        /// </summary>
        /// <returns>The full qualified name.</returns>
        private string GetCheckerResourceFileNameAndPath()
        {
            // The resource file is expected next to the assembly that defines IBusDataImporter,
            // not next to this assembly.
            Type interfaceType = typeof(IBusDataImporter);
            StringBuilder resourceFile = new StringBuilder(interfaceType.Assembly.Location);
            int dirEnd = resourceFile.ToString().LastIndexOf(Path.DirectorySeparatorChar);
            // Everything from the last separator to the end is removed, which drops the file name
            // and that separator. Example: "...\bin\Lib.dll" becomes "...\bin", and the next line
            // appends the separator and the resource name. If the location holds no separator,
            // dirEnd is -1 and Remove throws.
            resourceFile.Remove(dirEnd, resourceFile.Length - dirEnd);
            resourceFile.Insert(resourceFile.Length, Path.DirectorySeparatorChar + "torneTec.Common.BusData.Checker.en-us.msgres");
            return resourceFile.ToString();
        }

        /// <summary>
        /// Construct the full name of the importer message resource file.
        /// </summary>
        /// <returns>The full qualified name.</returns>
        private string GetImporterResourceFileAndPath()
        {
            Type interfaceType = typeof(IBusDataImporter);
            StringBuilder resourceFile = new StringBuilder(interfaceType.Assembly.Location);
            int dirEnd = resourceFile.ToString().LastIndexOf(Path.DirectorySeparatorChar);
            // This is the same derivation as for the checker file; only the appended file name
            // differs.
            resourceFile.Remove(dirEnd, resourceFile.Length - dirEnd);
            resourceFile.Insert(resourceFile.Length, Path.DirectorySeparatorChar + "torneTec.Common.BusData.Importer.en-us.msgres");
            return resourceFile.ToString();
        }

        /// <summary>
        /// Convert importer error code into a message string.
        /// </summary>
        /// <param name="messageEventArguments">The importer event arguments.</param>
        /// <returns>The message string.</returns>
        private string GetMessageString(MessageEventArguments messageEventArguments)
        {
            // Both resource files are loaded on every message, because a message may come from the
            // checker or from the importer and its text lies in one of the two files.
            string checkerResourceFile = this.GetCheckerResourceFileNameAndPath();
            string importerResourceFile = this.GetImporterResourceFileAndPath();
            ITextResourceContainer textResourceContainer = TextResourceContainerFactory.Create();
            textResourceContainer.AddResource(new FileInfo(checkerResourceFile));
            textResourceContainer.AddResource(new FileInfo(importerResourceFile));
            // The culture is fixed to en-us to match the en-us resource file names.
            string text = textResourceContainer.GetMessageText(
                messageEventArguments.MainModuleNumber,
                messageEventArguments.SubModuleNumber,
                messageEventArguments.MessageId,
                CultureInfo.GetCultureInfo("en-us"));
            // The pattern is '%' followed by a number with no leading zero. "%0" and "%05" are not
            // placeholders and stay in the text. "%12" is one placeholder for parameter 12, not
            // "%1" followed by "2".
            Regex regex = new Regex(@"%[1-9][0-9]*", RegexOptions.Compiled);
            string message = regex.Replace(
                text,
                new MatchEvaluator(
                    match =>
                    {
                        string matchString = null;
                        // The '%' is dropped and the digits are parsed, so "%3" gives 3. A digit
                        // run beyond the Int32 range makes int.Parse throw OverflowException.
                        int index = int.Parse(match.Value.Remove(0, 1));
                        if (index > 0)
                        {
                            // Parameters are numbered from 1, so "%2" takes MessageParameters[1]
                            // and needs at least two entries. Example: "Slot %1 on %2" with
                            // {"5","A"} gives "Slot 5 on A".
                            if ((messageEventArguments.MessageParameters != null) && (messageEventArguments.MessageParameters.Length >= index))
                            {
                                matchString = messageEventArguments.MessageParameters[index - 1];
                            }
                            else
                            {
                               // A placeholder without a matching parameter aborts formatting. The
                               // exception leaves OnImportMessage after the message was already
                               // submitted to the handler but before it is queued.
                               throw new ArgumentException();
                            }
                        }

                        return matchString;
                    }));
            return message;
        }

        /// <summary>
        /// Submit importer error code into DCF.
        /// </summary>
        /// <param name="messageEventArguments">The importer event arguments.</param>
        private void SubmitMessageToMessageHandler(MessageEventArguments messageEventArguments)
        {
            // The handler is created on the first message and initialized with that message's
            // module numbers. Later messages reuse it, whatever their own module numbers are.
            if (this.MsgHandler == null)
            {
                try
                {
                    this.MsgHandler = new MessageHandlerBase();
                    this.MsgHandler.InitializeMessageHandler(messageEventArguments.MainModuleNumber, messageEventArguments.SubModuleNumber, FbxCtrConfigurationResource.CMN_DB_IMPORTER_NAME);
                    // A handler with an empty product name is dropped, so creation is tried again
                    // on the next message.
                    if (this.MsgHandler.ProductInfo.ProductName.Length == 0)
                    {
                        this.MsgHandler = null;
                    }
                }
                catch (Exception)
                {
                    // Creation failures are swallowed. The message is then only queued locally by
                    // the caller, and creation is retried next time.
                    this.MsgHandler = null;
                }
            }

            if (this.MsgHandler != null)
            {
                int i = 0;
                // One ParameterListItem is built per message parameter, in the same order as
                // MessageParameters.
                ParameterListItem[] messageParameterList = new ParameterListItem[messageEventArguments.MessageParameters.Length];
                foreach (string  param in messageEventArguments.MessageParameters)
                {
                    messageParameterList[i] = new ParameterListItem();
                    messageParameterList[i].Value = param;
                    i++;
                }

                this.MsgHandler.SubmitAndForgetChildMessage(
                    messageEventArguments.MessageId,
                    messageEventArguments.MessageSeverity,
                    DialogFormat.Deferred,
                    messageParameterList,
                    null,
                    messageEventArguments.MainModuleNumber,
                    messageEventArguments.SubModuleNumber,
                    FbxCtrConfigurationResource.CMN_DB_IMPORTER_NAME);
            }
        }

        /// <summary>
        /// Is called by importer/checker to pass importer or checker messages.
        /// </summary>
        /// <param name="sender">Sender caller.</param>
        /// <param name="messageEventArguments">Importer/Checker event arguments.</param>
        private void OnImportMessage(object sender, MessageEventArguments messageEventArguments)
        {
            string message;
            // Checker and importer messages take the same path. Submission runs before formatting,
            // so a formatting exception does not keep a message from the handler.
            if (sender is IChecker)
            {
                SubmitMessageToMessageHandler(messageEventArguments);
                message = GetMessageString(messageEventArguments);
                MessageList.Add(message);
            }
            else
            {
                SubmitMessageToMessageHandler(messageEventArguments);
                message = GetMessageString(messageEventArguments);
                MessageList.Add(message);
            }
        }

        /// <summary>
        /// Indicates whether fibex importer supports a certain fibex file.
        /// </summary>
        /// <param name="FbxFile">Name of the fibex file.</param>
        /// <param name="bFileFound">Indicates whether file exsists.</param>
        /// <returns>True: file is supported; false: file is not supported.</returns>
        private bool CBDImporterSupportsFile(string FbxFile, ref bool bFileFound)
        {
            bool bSupports = false;
            try
            {
                // This assigns the FileInfo field, which LoadFibexFile reads afterwards for
                // version and format; in GetMessageString the same name after "new" is the
                // System.IO type. Any exception, not only a missing file, is reported as file not
                // found.
                FileInfo = BusDataImporterHelper.GetFileInfo(FbxFile);
                bFileFound = true;
                // Any support value other than Supported leaves bFileFound true, so the caller
                // reports an unsupported version.
                if (FileInfo.FileSupportInfo == EFileSupportInfo.Supported)
                {
                    bSupports = true;
                }
            }
            catch (Exception)
            {
                bFileFound = false;
            }

            return bSupports;
        }

        /// <summary>
        /// Maps between the CTR standard parameter IDs and the CBD/Fibex parameter IDs.
        /// </summary>
        /// <param name="fibexParameterId">The fibex parameter Id.</param>
        /// <returns>The CTR standard parameter Id.</returns>
        private string ParameterMapping(string fibexParameterId)
        {
            // It is required to remove the - a character in the parameter string.
            // CAN parameters and values are starting with "CAN-XYZ". To remove
            // the '-' following command is required. FlexRay parameters and values
            // starting with "FLEXRAY-XYZ".
            // Therefore FlexRay prefix will be replaced by nothing and the '-'
            // character also.
            StringBuilder fibexpID = new StringBuilder(fibexParameterId);
            fibexpID.Replace("-", string.Empty);
            // Replace is case-sensitive, so only the lower-case "flexray:" prefix is removed.
            // Example: "flexray:STARTUP-SYNC" becomes "STARTUPSYNC".
            fibexpID.Replace("flexray:", string.Empty);
            switch (fibexpID.ToString())
            {
                // Both key slot usage values map to the key slot id, so the searches below try
                // "pKeySlotId", then "pdKeySlotId", "gKeySlotId" and "gdKeySlotId".
                case "STARTUPSYNC":
                case "SYNC":
                    fibexpID = new StringBuilder("KeySlotId");
                    break;
            }

            Type controllerType = typeof(IFlexRayCommunicationController);

            // Camel case notation. This must be done also, to use dot net reflection feature
            // Example: ControllerMaxMessageBufferCount expected but ControlleMaxMessageBuffercount given.
            fibexpID.Insert(0, "p");
            // Names are compared ignoring case, so "pKEYSLOTID" would match a property
            // "PKeySlotId". Names come from the interface type, but GetConfigValue compares them
            // exactly against the runtime object's properties.
            foreach (PropertyInfo property in controllerType.GetProperties())
            {
                if (property.Name.ToLower().Equals(fibexpID.ToString().ToLower()))
                {
                    return property.Name;
                }
            }

            // To determine whether the parameter is a D-Var replace p-character with pd.
            fibexpID.Replace("p", "pd", 0, 1);
            foreach (PropertyInfo property in controllerType.GetProperties())
            {
                if (property.Name.ToLower().Equals(fibexpID.ToString().ToLower()))
                {
                    return property.Name;
                }
            }

            Type clusterType = typeof(IFlexRayCluster);

            // Starting with g-character in Fibex definition files.
            fibexpID.Replace("pd", "g", 0, 2);
            foreach (PropertyInfo property in clusterType.GetProperties())
            {
                if (property.Name.ToLower().Equals(fibexpID.ToString().ToLower()))
                {
                    return property.Name;
                }
            }

            // To determine whether the parameter is a D-Var replace g-character with gd.
            fibexpID.Replace("g", "gd", 0, 1);
            foreach (PropertyInfo property in clusterType.GetProperties())
            {
                string fibexIdString = property.Name;
                // GdMinislotActionPoint is compared under the name GdMinislotActionPointOffset, so
                // only input spelled with "OFFSET" maps to it. The real property name is what gets
                // returned.
                if (fibexIdString == "GdMinislotActionPoint")
                {
                    fibexIdString = "GdMinislotActionPointOffset";
                }

                if (fibexIdString.ToLower().Equals(fibexpID.ToString().ToLower()))
                {
                    return property.Name;
                }
            }

            // Unmapped ids are returned unchanged. GetConfigValue then finds a property only if
            // the id already equals a property name exactly.
            return fibexParameterId;
        }

        /// <summary>
        /// Gets the attribute of the belonging bus cluster property.
        /// </summary>
        /// <param name="propertyName">Bus cluster property name.</param>
        /// <returns>Corresponding Fibex paramter ID.</returns>
        private string GetFibexIdStringFromAttribute(string propertyName)
        {
            Type clusterType = typeof(IFlexRayCluster);
            // Only the cluster interface is searched, and the property name must match exactly,
            // including case. The first FibexIdAttribute's Name is returned, or an empty string
            // when the property or the attribute is absent.
            foreach (PropertyInfo property in clusterType.GetProperties())
            {
                string fibexIdString = property.Name;
                if (propertyName == fibexIdString)
                {
                    foreach (object attributeDefinition in property.GetCustomAttributes(true))
                    {
                        FibexIdAttribute fibexAttribute = attributeDefinition as FibexIdAttribute;
                        if (fibexAttribute != null)
                        {
                            if ("FibexIdAttribute" == fibexAttribute.AttributeName)
                            {
                                return fibexAttribute.Name;
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// This function returns a specific parameter value for a fibex parameter Id.
        /// Attention: The fibex Id must not be given as it is literally defined in
        /// the FIBEX definition file. For example, the parameter CAN-BIT-COUNT-PER-BIT
        /// must be given CanBitCountPerBit.
        /// </summary>
        /// <param name="strConfigName">The parameter Id to read its value.</param>
        /// <returns>The read value.</returns>
        public string GetConfigValue(string strConfigName)
        {
            string str;
            // The match is exact and case-sensitive, prefix included. Sync and startup give
            // "STARTUP-SYNC", sync alone gives "SYNC", and no sync gives "NONE" whatever the
            // startup flag. SetEcuId must have selected a controller first.
            if ("flexray:KEY-SLOT-USAGE" == strConfigName)
            {
                if (SelectedController.PKeySlotUsedForSync)
                {
                    if(SelectedController.PKeySlotUsedForStartup)
                    {
                        str = "STARTUP-SYNC";
                    }
                    else
                    {
                        str = "SYNC";
                    }
                }
                else
                {
                    str = "NONE";
                }

                return str;
            }

            string strFibexPID = ParameterMapping(strConfigName);
            Type controllerType = SelectedController.GetType();
            // The controller is searched before the cluster, so a name present on both yields the
            // controller's value.
            foreach (PropertyInfo property in controllerType.GetProperties())
            {
                if (property.Name == strFibexPID)
                {
                    return property.GetValue(SelectedController, null).ToString();
                }
            }

            // The cluster fallback needs a prior successful SetClusterId.
            Type clusterType = SelectedCluster.GetType();
            foreach (PropertyInfo property in clusterType.GetProperties())
            {
                if (property.Name == strFibexPID)
                {
                    return property.GetValue(SelectedCluster, null).ToString();
                }
            }

            // A mapped name with no matching property yields an empty string, not an error.
            return string.Empty;
        }

        /// <summary>
        /// This function loads a specific fibex file.
        /// </summary>
        /// <param name="strFbxFileName">Name of the fibex file, to be open.</param>
        /// <returns>If no error occured and expected result was given, an empty
        /// result string is returned. Otherwise an error string is passed to caller.</returns>
        public string LoadFibexFile(string strFbxFileName)
        {
            bool bFileFound = false;
            // The support check also fills FileInfo, which the version message below reads.
            if(!CBDImporterSupportsFile(strFbxFileName, ref bFileFound))
            {
                if(bFileFound == false)
                {
                    return "Fibex file not found.";
                }
                else
                {
                    return string.Concat("Fibex file version ", FileInfo.FileVersion, " not supported.");
                }
            }

            // Only XML files are accepted, even when the version is supported.
            if (EBusFileFormat.XML != FileInfo.FileFormat)
            {
                return "Unknwon file format.";
            }

            // Nothing is imported here. The path is kept for SetClusterId, which runs the import
            // with the entity list and checker set up below.
            FileName = strFbxFileName;
            // GetEcuNameByTransmissionSlotId, SetEcuId, GetPoolBufferConfiguration and
            // GetUpdateBitPosition read ECUs, controllers, connectors, frame triggerings, timings
            // and IPDU instances, so these entities must stay in the list.
            BusDataImporter.Configuration.EntitiesToImport.Add(EEntity.ECU);
            BusDataImporter.Configuration.EntitiesToImport.Add(EEntity.FlexRayCluster);
            BusDataImporter.Configuration.EntitiesToImport.Add(EEntity.FlexRayCommunicationController);
            BusDataImporter.Configuration.EntitiesToImport.Add(EEntity.FlexRayECUConnector);
            BusDataImporter.Configuration.EntitiesToImport.Add(EEntity.FlexRayFrame);
            BusDataImporter.Configuration.EntitiesToImport.Add(EEntity.FlexRayFrameTriggering);
            BusDataImporter.Configuration.EntitiesToImport.Add(EEntity.AbsolutelyScheduledTiming);
            BusDataImporter.Configuration.EntitiesToImport.Add(EEntity.IPDUInstance_2);
            BusDataImporter.Configuration.EntitiesToImport.Add(EEntity.IPDUInstanceTriggeringMapping);
            BusDataImporter.Configuration.EntitiesToImport.Add(EEntity.ISignalIPDU);

            // The checker is enabled here, with every check on, before SetClusterId runs the
            // import.
            Checker = BusDataImporter.Configuration.EnableChecker();
            Checker.EnableAllChecks();

            return string.Empty;
        }

        /// <summary>
        /// This function gets name of the ECU, which is currently selected.
        /// </summary>
        /// <returns>ECU name.</returns>
        public string GetSelectedControllerName()
        {
            // The ECU ID serves as the name. The result is an empty string until SetEcuId has
            // selected an ECU.
            return SelectedEcu == null ? string.Empty : SelectedEcu.ID;
        }

        /// <summary>
        /// This function gets name of the FlexRay cluster, which is currently selected.
        /// </summary>
        /// <returns>FlexRay cluster name.</returns>
        public string GetSelectedClusterName()
        {
            return SelectedCluster == null ? string.Empty : SelectedCluster.ID;
        }

        /// <summary>
        /// This function determine the ECU Tx initial command name, for a given initial command slot Id.
        /// </summary>
        /// <param name="strInitialCmdSlotId">Initial command slot Id.</param>
        /// <returns>Ecu name by given initial command slot Id.</returns>
        public string GetEcuNameByTransmissionSlotId(string strInitialCmdSlotId)
        {
            // This returns the ECU of the first out port of the first triggering, in model order,
            // that has a timing with this slot id and at least one out port. Slot ids compare as
            // text, so "07" does not match 7. With no match, XcpTriggering keeps its previous
            // value.
            foreach (IFlexRayFrameTriggering triggering in DataModel.GetFlexRayFrameTriggerings())
            {
                foreach (IAbsolutelyScheduledTiming timing in triggering.AbsolutelyScheduledTimings)
                {
                    if (timing.SlotId.ToString() == strInitialCmdSlotId && triggering.OutPorts.Count > 0)
                    {
                        XcpTriggering = triggering;
                        return XcpTriggering.OutPorts[0].ECUConnector.CommunicationController.ECU.ID;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// This function imports the cluster with the given cluster name.
        /// </summary>
        /// <param name="strClusterName">Name of the cluster to be loaded.</param>
        /// <returns>Empty string if OK otherwise an error message is returned.</returns>
        public string SetClusterId(string strClusterName)
        {
            try
            {
                // A prior successful LoadFibexFile is needed, otherwise FileName is still empty.
                // On failure the full exception text, stack trace included, is returned and the
                // selection stays unchanged.
                BusDataImporter.ImportBusInformationForClusters(FileName, strClusterName);
            }
            catch (System.Exception ex)
            {
                return ex.ToString();
            }

            // The first cluster in the model is selected without comparing its name to
            // strClusterName. A non-FlexRay cluster here makes the cast throw.
            foreach (ICluster cluster in this.DataModel.GetClusters())
            {
                SelectedCluster = (IFlexRayCluster)cluster;
                break;
            }

            return String.Empty;
        }

        /// <summary>
        /// This function sets a certain ECU. This ECU has to be a member of the
        /// previous selected FlexRay cluster. The first controller of this ECU is selected.
        /// </summary>
        /// <param name="strEcuNameId">Id of the ECU to be set.</param>
        /// <returns>Empty string if OK otherwise an error message is returned.</returns>
        public string SetEcuId(string strEcuNameId)
        {
            // Find ECU.
            foreach (IECU ecu in this.DataModel.GetECUs())
            {
                // IDs compare exactly. The ECU must have at least one controller and one ECU
                // connector, and only the first of each is used.
                if (ecu.ID == strEcuNameId)
                {
                    SelectedEcu = ecu;
                    SelectedController = (IFlexRayCommunicationController)SelectedEcu.CommunicationControllers[0];

                    // This function selecte the first defined ECU connector of this ECU.
                    SelectedEcuConnector = (IFlexRayECUConnector)SelectedEcu.EcuConnectors[0];
                    return string.Empty;
                }
            }

            // If we come here, ECU not found.
            return "ECU not found.";
        }

        /// <summary>
        /// This function gives the buffer configuration for a determined buffer index.
        /// The Ecu must be selected before through the SetEcuId function.
        /// </summary>
        /// <param name="iBufferIndex">The buffer index.</param>
        /// <param name="strSlotId">Holds the determined buffer SlotId.</param>
        /// <param name="strOffset">Holds the determined buffer Offset.</param>
        /// <param name="strRepetition">Holds the determined buffer Repetition.</param>
        /// <param name="strChannel">Holds the determined buffer Channel.</param>
        /// <param name="strMaxBufferLength">Holds the determined buffer MaxBufferLength.</param>
        /// <returns>0: no buffer found. 1: success.</returns>
        public int GetPoolBufferConfiguration(
            int iBufferIndex,
            out string strSlotId,
            out string strOffset,
            out string strRepetition,
            out string strChannel,
            out string strMaxBufferLength)
        {
            // The outputs are cleared first so they are empty on every path that finds no data.
            strSlotId = "";
            strOffset = "";
            strRepetition = "";
            strChannel = "";
            strMaxBufferLength = "";
            // SetEcuId must have run first. Any index below the in-port count returns 1, even when
            // the port has no frame triggering and the outputs stay empty.
            if (SelectedEcuConnector.InPorts.Count > iBufferIndex)
            {
                IFlexRayFrameTriggering frameTriggering = (IFlexRayFrameTriggering)SelectedEcuConnector.InPorts[iBufferIndex].FrameTriggerings;
                if (frameTriggering != null)
                {
                    // Only the first scheduled timing is reported, and the offset is its base
                    // cycle.
                    strSlotId = frameTriggering.AbsolutelyScheduledTimings[0].SlotId.ToString();
                    strOffset = frameTriggering.AbsolutelyScheduledTimings[0].BaseCycle.ToString();
                    strRepetition = frameTriggering.AbsolutelyScheduledTimings[0].CycleRepetition.ToString();
                    strChannel = frameTriggering.Channel.ID;
                    // The maximum buffer length is the frame's payload length.
                    strMaxBufferLength = frameTriggering.Frame.PayloadLength.ToString();
                }

                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets the next pending importer message.
        /// </summary>
        /// <returns>Importer message or empty string.</returns>
        public string GetNextImporterMessage()
        {
            // An empty string means the queue is drained, so callers poll until they receive "".
            string rs = "";
            if (MessageList.Count > 0)
            {
                rs = (string)MessageList[0];
                MessageList.RemoveAt(0);
            }

            return rs;
        }

        /// <summary>
        /// Gets the update bit position for a given message.
        /// </summary>
        /// <param name="strSlotId">Slot id.</param>
        /// <param name="strOffset">Offset.</param>
        /// <param name="strRepetition">Repetition.</param>
        /// <param name="strChannel">Channel name.</param>
        /// <returns>-1: No update bit position, otherwise a value is returned.</returns>
        public string GetUpdateBitPosition(string strSlotId, string strOffset, string strRepetition, string strChannel)
        {
            // All values compare as text and every triggering is scanned, so among several matches
            // the last one with a set update bit wins. Only the frame's first IPDU instance is
            // considered. "-1" means no match or no set bit.
            int updateBitPosition = -1;
            foreach (IFlexRayFrameTriggering triggering in DataModel.GetFlexRayFrameTriggerings())
            {
                foreach (IAbsolutelyScheduledTiming timing in triggering.AbsolutelyScheduledTimings)
                {
                    if (timing.SlotId.ToString() == strSlotId && timing.BaseCycle.ToString() == strOffset
                        && timing.CycleRepetition.ToString() == strRepetition && triggering.Channel.ID == strChannel)
                    {
                        if (triggering.Frame.IPDUInstances.Count > 0)
                        {
                            if (triggering.Frame.IPDUInstances[0].UpdateBitPosition_isSet)
                            {
                                updateBitPosition = (int)triggering.Frame.IPDUInstances[0].UpdateBitPosition;
                            }
                        }
                    }
                }
            }

            return updateBitPosition.ToString();
        }

        /// <summary>
        /// This attribute must be attached to every environment definition, to a corresponding property.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property)]
        public class FibexIdAttribute : Attribute
        {
            /// <summary>
            /// The Fibex Id.
            /// </summary>
            private string name;

            /// <summary>
            /// Constructs a new FibexIdAttribute instance.
            /// </summary>
            /// <param name="name">Name of the definition ID.</param>
            public FibexIdAttribute(string name)
            {
                // The name is fixed at construction. AttributeName is a constant, and
                // GetFibexIdStringFromAttribute compares against it.
                this.name = name;
            }

            /// <summary>
            /// Gives the FibexName.
            /// </summary>
            public string Name
            {
                get
                {
                    return this.name;
                }
            }

            /// <summary>
            /// Gives the attribute name.
            /// </summary>
            public string AttributeName
            {
                get
                {
                    return "FibexIdAttribute";
                }
            }

            /// <summary>
            /// Returns a specific attribute as string.
            /// </summary>
            /// <returns>The attribute</returns>
            public override string ToString()
            {
                return Name;
            }
        }
    }
}
